/*
 * Binds the program to the native picdb.dll picture database through P/Invoke and exposes parts of
 * its state as static members of Core. Most list exports share one shape, a BSTR list passed by
 * reference plus a sort or select string. That shape lets them be passed as ListfunktionsDelegate
 * method groups to StringList, whose results the enumerable properties such as Personen, Urheber,
 * MarkierteBilder and Agreements walk. Those properties are iterators, so a native call happens
 * only when a caller enumerates them, and again on every enumeration. Static fields hold the
 * loaded database's path, version, license data and an external process handle, and the nested
 * SearchContext holds one picture's attributes behind getters.
 */
using com.mivenia.framework.common.io;
using com.mivenia.framework.common.logging;
using com.mivenia.framework.common.security;
using com.mivenia.framework.common.text;
using com.mivenia.framework.common.windows;
using com.mivenia.framework.common.windows.messaging;
using com.mivenia.drariNix.core.net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;

using static com.mivenia.framework.common.Utils;
using ListfunktionDelegate = com.mivenia.drariNix.core.Core.ListfunktionsDelegate;

namespace com.mivenia.drariNix.core
{
    public partial class Core
    {
        #region Konstanten, Typen für die Listenfunktionen

        /// <summary>
        /// Every DllImport that names DLL resolves this module name when it is first called.
        /// Changing the constant retargets all of those imports at once.
        /// </summary>
        private const string DLL = "picdb.dll";
        private const string s_Processname = "drariNix.exe";
        #region RegKey-Pfad
        /// <summary>
        /// A relative subkey with no hive named here, so whichever code opens it picks the root key
        /// through Microsoft.Win32.
        /// </summary>
        private const string sSUBKEY = @"Software\VB and VBA Program Settings\PictureDB\picdb";
        #endregion
        
        #region Hilffunktionen Abfragebereich
        #endregion
        #region Hilffunktionen Abfrageergebnisse
        #endregion

        /// <summary>
        /// The explicit values 0 to 3 keep each member's number fixed even if the members are
        /// reordered.
        /// </summary>
        private enum DescriptionEntity
        {
            Keywords = 0,
            LocationNames = 1,
            Categories = 2,
            Persons = 3,
        }

        /// <summary>
        /// Matches the shared signature of the list exports: list is filled by reference and an
        /// Int32 comes back. A static extern such as getKategorienList can be passed as this
        /// delegate, and its AnsiBStr marshalling still applies, because invoking the delegate
        /// calls the extern's own marshalling stub.
        /// </summary>
        public delegate int ListfunktionsDelegate(ref string list, string sortSelect);
        
        #endregion

        #region Dllimports für picdb.dll
        #region Auswertungsfunktionen
        /// <summary>
        /// SetLastError = true, here and on the other imports, makes the runtime store the thread's
        /// Win32 error right after each call. Marshal.GetLastWin32Error then reports the native
        /// error even if other runtime work happens in between.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 activateDsgvo(UInt32 nr);
        #endregion
        /// <summary>
        /// This declaration and the one in the marking region share the name getCountTMarked and
        /// the same export. Only the ref parameter type differs, so the type of the caller's
        /// variable decides which declaration is used.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getCountTMarked(ref UInt32 r);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 insertKategorie(String s);
        #region Inhalt der Datenbank manipulierenkeywords
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 delKategorieSilent(String s);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 NachNachnamenSortieren();
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getSPCType(String wort, ref UInt32 type);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 annotatemarkedpics();
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 setQuiet(Int32 q);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getQuiet(ref Int32 q);
        /// <summary>
        /// The first three arguments go in, and the number found is written back through the ref
        /// count.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getCountPicForBegriff(Int32 IDsgBild, string keyword, string kategorie, string ort, ref Int32 count);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 DynamicMark(String query);
        #endregion
        #region Funktionen zur Generierung von Listen
        /// <summary>
        /// list is marshalled as an ANSI BSTR in both directions. The current managed string is
        /// sent in, and the BSTR the native side leaves in the parameter replaces the managed
        /// string on return. sortSelect is a one-way ANSI string.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getTopWortList(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getWortList(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getTopOrtList(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getOrtList(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getKategorienList(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getKategorienListFlat(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getPersonList(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 GetIDsMarked(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getPersonListWithAgreement(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        #region Funktionen zur Generierung von verschiedenen Sortierungsalternativen für die Listen
        /// <summary>
        /// Through EntryPoint, this and the other Alt imports in this region bind a second managed
        /// name to an export that already has one. Either managed name reaches the same native
        /// function.
        /// </summary>
        [DllImport(DLL, EntryPoint = "getPersonList", SetLastError = true)]
        static extern Int32 getPersonListAlt(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getUrheberList(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getDsgvoAgreementList(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, EntryPoint = "getTopWortList", SetLastError = true)]
        static extern Int32 getTopWortListAlt(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, EntryPoint = "getTopOrtList", SetLastError = true)]
        static extern Int32 getTopOrtListAlt(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        [DllImport(DLL, EntryPoint = "getKategorienList", SetLastError = true)]
        static extern Int32 getKategorienListAlt(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String list,
            String sortSelect);
        #endregion
        
        #region Funktionen für den DB-Webzugriff
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 _webSetTmpFile(String filename);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 _webDeleteTmpFile();
        /// <summary>
        /// The version text comes back through the ref BSTR, separately from the Int32 return
        /// value.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 VBgetPicdbVersion([MarshalAs(UnmanagedType.AnsiBStr)] ref String p_strVersion);
        /// <summary>
        /// Both the address and the port are passed as strings, not as numbers.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 WebConnectToDB(String ip, String port);
        #endregion
        #region Imports für das dynamische Laden der picdb.dll
        /// <summary>
        /// CharSet.Auto selects the wide-character LoadLibraryExW on Unicode Windows. A failed load
        /// returns IntPtr.Zero, and its error code is read through GetLastWin32Error. hReservedNull
        /// must be IntPtr.Zero.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, int dwFlags);
        #endregion
        #region Reorganisation
        /// <summary>
        /// what is a right name. The CurrentUserMay properties pass fixed names such as mayReorgDB
        /// and compare the result with 1.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 hasCurrentUserRight(string what);
        #endregion
        #endregion
        #region Transaction
        /// <summary>
        /// No handle or id is passed, so commitChanges and rollbackChanges act on state kept inside
        /// the native library.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 commitChanges();

        [DllImport(DLL, SetLastError = true)]
        static extern Int32 rollbackChanges();
        #endregion
        #region DSGVO
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 insertDsgvoUrheber(string urheber);
        /// <summary>
        /// idout is passed by ref so the native side can write a number back after the insert;
        /// check the return value before relying on it.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 insertDsgvoAgreement(
            string vorname, string nachname, ref UInt32 idout);
        /// <summary>
        /// Takes three separate ids and passes them by value. The caller must supply them in
        /// exactly this order: agreement, person, image.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 connectDsgvoAgreementBild(
            UInt32 idDsgvoAgreement, UInt32 idPerson, UInt32 idDsgvoBild);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 delKategorie(string s);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 delSchlagwort(string s);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 delDsgvoUrheber(string urheber);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 delDsgvoAgreement(UInt32 id);
        /// <summary>
        /// Takes the same id as delDsgvoAgreement but binds to its own, separate export.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 delDsgvoAgreementSilent(UInt32 id);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 delOrt(string s);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 markPersonDsgvoRelevant(string name, UInt32 id, int flag);
        /// <summary>
        /// The answer comes back through the ref int relevant, not through the return value.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 isPersonDsgvoRelevant(string name, UInt32 id, ref int relevant);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 RenameDsgvoUrheber(string oldname, string newname);
        /// <summary>
        /// The native side sees these fourteen arguments by position only. Their order and their
        /// UInt32 or string types must match the export exactly, or values land in the wrong
        /// fields.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 updateDsgvoAgreement(
            UInt32 id, string vorname, string nachname, UInt32 gueltigVon,
            UInt32 gueltigBis, UInt32 Erlaubt_Print, UInt32 Erlaubt_Online,
            UInt32 Erlaubt_Social, UInt32 Erlaubt_TV, UInt32 Erlaubt_MagProd,
            string Titel, string Sonstiges, string Vor, UInt32 iKat);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 RenameKeyword(string oldname, string newname);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 RenameKategorie(string oldname, string newname);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 RenameOrt(string oldname, string newname);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getDsgvoCredentials([MarshalAs(UnmanagedType.AnsiBStr)] ref String name);
        /// <summary>
        /// The id and name go in; every later ref parameter, numeric and BSTR alike, is written
        /// back by the native side.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getEffectiveDsgvoAgreement(UInt32 id,
            String name,
            ref UInt32 gueltigVon,
            ref UInt32 gueltigBis, ref UInt32 Erlaubt_Print, ref UInt32 Erlaubt_Online, 
            ref UInt32 Erlaubt_Social, ref UInt32 Erlaubt_TV, ref UInt32 Erlaubt_MagProd,
            ref UInt32 iKat,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Titel,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Sonstiges);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 TryDsgvoLicense(String uname, String ulast, String ukdnr, 
            String zertif, String weitergabehash, String mac, String drive);
        /// <summary>
        /// The result is written to retval, separately from the Int32 that the call returns.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 hasDsgvoAgreementForPersonAndImage(
            string personname, UInt32 imageId, ref int retval);
        /// <summary>
        /// Looks up sName and writes the id it finds into pID.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getPersonID(string sName, ref UInt32 pID);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getDsgvoAgreement(
            UInt32 pID, 
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String sSurname,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String sLastname,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String sTitel,
            ref UInt32 jungImlZustGeb,
            ref UInt32 jungImlZulDISp,
            ref UInt32 jungImlZulDWith,
            ref UInt32 jungImlZulDTV,
            ref UInt32 g_einfM, ref UInt32 g_zulDatM, ref UInt32 g_einfJ, ref UInt32 g_zulDatJ,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String sGueltigVon,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String sGueltigBis,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String sOpt1,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String sOpt2);
        /// <summary>
        /// A long positional list of ref BSTRs and ref UInt32s that the native side fills for one
        /// filename. mark (after Kbytes) and Mark (near the end) are distinct positions. Inserting,
        /// removing or reordering any parameter shifts every later value into the wrong variable.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern int getPicAttr(
            String filename,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Schlagworte,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Kategorie,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Ort,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Person,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Extension,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Resolution,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Datmade,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Marke,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Modell,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Zeit,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Blende,
            ref UInt32 Kbytes,
            ref UInt32 mark,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Fokus,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Belichtung,        
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Brennweite,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcAutor,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcCaption,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcInfos,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcAutorname,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcTitel,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcRights,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcSource,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcObjectname,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcCity,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcState,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcCountry,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcCode,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcCopyright,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String IptcUrgency,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String LoginWebUser,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String NameWebUser,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String LastNameWebUser,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String OrigFilename,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String DBeinfuegeDatum,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String Kuenstler,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String KunstTitel,
            ref UInt32 uploadedAsParsedExternalFilename,
            ref UInt32 withoutAnyThumbnails,
            ref UInt32 lifespan,
            ref UInt32 Blitz,
            ref UInt32 Farbe,
            ref UInt32 Rating,
            ref UInt32 IdWebUser,
            ref UInt32 Id,
            ref UInt32 GroupId,
            ref UInt32 Src,
            ref UInt32 MagAlb,
            ref UInt32 DiaBild,
            ref UInt32 Mark,
            ref UInt32 Order,
            ref UInt32 CountDoubletten);
        /// <summary>
        /// Every value after pID, numeric-sounding ones such as frameRate and lengthInSeconds
        /// included, comes back as text through a ref BSTR.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern int getVideoData(
            UInt32 pID,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String frameRate,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String lengthInSeconds,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String lengthInFrames,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String audioOn,            
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String codec,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String codecDescri,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String sampleRate,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String sampleType,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String sampleTypeDescri,
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String audioCodec);
        #endregion
        #region Funktionen zur Organisation der Markierungen
        /// <summary>
        /// The count is written into the 64-bit ref parameter.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getCountMarked(ref Int64 p_anzahl);

        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getCountTMarked(ref Int64 p_anzahl);

        [DllImport(DLL, SetLastError = true)]
        static extern Int32 clearTempMarks();
        #endregion
        #region Datensatzbezogene Funktionen
        /// <summary>
        /// Declared void, so the call returns no code to check.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern void ignoreMaxListLen(Int32 i);
        #endregion
        #region Listen- bzw. Baumfunktionen, die die Kategorienliste (Comboboxeinträge) füllen
        /// <summary>
        /// This and the two tree imports below share the list-function shape. They can also be
        /// passed as ListfunktionsDelegate.
        /// </summary>
        [DllImport(DLL, SetLastError = true)]
        static extern int getKategoriebaum(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String categories, 
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern Int32 getOrtbaum(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String categories, 
            String sortSelect);
        [DllImport(DLL, SetLastError = true)]
        static extern int getWortbaum(
            [MarshalAs(UnmanagedType.AnsiBStr)] ref String categories, 
            String sortSelect);
        #endregion
        #endregion
        
        #region Static fields and properties

        /// <summary>
        /// One logger for the whole Core type, created once at type initialization.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Core));

        #region Dynamisches Laden der DLL

        /// <summary>
        /// Starts false and records whether picdb.dll has been loaded through LoadLibraryEx. It is
        /// static, so it is shared across the process.
        /// </summary>
        private static bool s_dllLoaded = false;

        #endregion

        #region geladene Datenbank

        // Pfad und Dateiname der aktuellen Datenbank
        private static string s_picdbfilename = "";
		
        // Pfad der aktuellen Datenbank
        private static string s_Datenbankverzeichnis = "";

        // Dateiname der aktuellen Datenbank
        private static string s_Datenbankdateiname = "";

        // Versionsnummer der Datenbank
        private static string s_Version = "";

        #endregion

        #region markiertes / zu markierendes Bild

        /// <summary>
        /// Holds a started external process, if any; null until assigned.
        /// </summary>
        private static Process s_externalAppHolder = null;
        
        #endregion
        
        #region Datensatzhilfe (Geordneter Datensatzwechsel)
        #endregion

        #region Bild zur externen Bearbeitung senden

        /// <summary>
        /// Path.GetTempPath is read once, at type initialization. Later changes to the temp
        /// environment variables do not move this path.
        /// </summary>
        private static readonly string s_pathToClassicSendoutDirectory
            = Path.GetTempPath();

        #endregion

        #region Volltextsuche
        
        /// <summary>
        /// A public, writable static string holding a count as text; it starts at "0".
        /// </summary>
        public static string s_queriedIdsCount = "0";

        public static string QueryDocuments
        {
            // Resolved against the current working directory on every read. For example, with
            // C:\app as that directory the result is C:\app\bpmsuche.html. Changing the directory
            // changes the result.
            get => System.IO.Path.GetFullPath(".\\bpmsuche.html");
        }

        #endregion

        #region Externe Anwendung - miveniaQuery
        /// <summary>
        /// Combined with Environment.CurrentDirectory in MiveniaQueryResultsfilename below.
        /// </summary>
        private const string s_MiveniaQueryResultsfilename = "query";
        private const string s_MiveniaQueryprocessname = "miveniaQuery.exe";
        #endregion

        #region Dateisystem nach Rechten durchsucht
        #endregion

        #region Hintergrundklänge im Dateisystem
        #endregion
        
        #region Eigenschaften im Allgemeinen

        /// <summary>
        /// These four rights are asked of the native library each time they are read, so rights
        /// changed in the database are seen at once. Only a return value of exactly 1 counts as
        /// granted; 0, negative codes and any other value mean no right.
        /// </summary>
        public static bool CurrentUserMayReorgDB
            => hasCurrentUserRight("mayReorgDB") == 1;
        public static bool CurrentUserMayChangeKategoriebaum
            => hasCurrentUserRight("mayRestructureTopCategories") == 1;
        public static bool CurrentUserMayChangeOrtbaum
            => hasCurrentUserRight("mayRestructureTopLocations") == 1;
        public static bool CurrentUserMayChangeSchlagwortbaum
            => hasCurrentUserRight("mayRestructureTopKeywords") == 1;

        #endregion

        #region Versionsnummer

        #endregion

        #region default DB-Pfad

        #endregion
        
        #region Eigenschaften zu den User Einstellungen
        #endregion

        #region Eigenschaften zur Datenbank
        /// <summary>
        /// A get-only property initialized to c:\. The null guards in the list properties below
        /// compare against it.
        /// </summary>
        public static string DefaultDatenbankverzeichnis
        { get; } = "c:\\";

        /// <summary>
        /// Built once, at type initialization, from the temp path and the file name exchange.ppl.
        /// </summary>
        private static string CliassicExchangeFilePath { get; }
            = Path.GetTempPath() + "\\" + "exchange.ppl";
        #endregion

            #region Versionsnummer

        #endregion
        
        #region Hilfsfunktionen

        #endregion

        #region Eigenschaften, die aus der Datenbank gelesen werden

        /// <summary>
        /// These get-only properties keep their initializer values unless a static constructor
        /// assigns them.
        /// </summary>
        public static bool SortNamesByLastName { get; } = true;
        
        #region Anzeige der Markierungen
        
        public static string AnzahlMakierung { get; } = null;

        // Anzahl markierter Bilder
        public static long AnzahlMakiert { get; } = 0;
        public static long AnzahlTMakiert { get; } = 0;

        #endregion
        
        #region Auftreffliste der Volltextsuche

        public static bool CanShowDBQueryResultsInClassic { get; }
            = false;

        #endregion

        public static bool CanShowDBImageInClassic { get; }
            = false;

        #region Datenbank-Monitoring & Backup
        #endregion

        #region DSGVO-Eigenschaften
        /// <summary>
        /// These four fields stay null until assigned. The public properties below expose them
        /// read-only.
        /// </summary>
        private static string s_lizenzUserVorname;
        private static string s_lizenzUserName;
        private static string s_lizenzUserKundennummer;
        private static string s_dsgvoCredentials;

        public static string LizenzUserVorname => s_lizenzUserVorname;
        public static string LizenzUserName => s_lizenzUserName;
        public static string LizenzUserKundennummer => s_lizenzUserKundennummer;
        public static string DsgvoCredentials => s_dsgvoCredentials;
        #endregion

        #region neue Eigenschaften (ohne bisheriges Vorbild in der DLL)

        /// <summary>
        /// Cuts s_picdbfilename at its last backslash. For example, C:\db\bilder.pdb gives C:\db. A
        /// value with no backslash makes LastIndexOf return -1, and Substring(0, -1) then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string Datenbankverzeichnis => s_picdbfilename
            .Substring(0, s_picdbfilename.LastIndexOf("\\", StringComparison.Ordinal));

        /// <summary>
        /// These four private settable strings all start as empty strings rather than null.
        /// </summary>
        private static string AISchlagworte { get; set; } = "";

        private static string AIPersonen { get; set; } = "";
        
        private static string AIOrte { get; set; } = "";

        private static string AIKategorien { get; set; } = "";

        /// <summary>
        /// Rebuilt on each read from the current directory. For example, with C:\app it gives
        /// C:\app\query.
        /// </summary>
        private static string MiveniaQueryResultsfilename => Environment.CurrentDirectory
            + "\\" + s_MiveniaQueryResultsfilename;

        /// <summary>
        /// Rebuilt in the same way; for example, C:\app gives C:\app\miveniaQuery.exe.
        /// </summary>
        private static string MiveniaQueryPath => Environment.CurrentDirectory
            + "\\" + s_MiveniaQueryprocessname;

        #region Eigenschaften zur DSGVO
        #endregion

        #region Schlagworte, Personen, Orte, Kategorien

        /// <summary>
        /// Each read calls StringList anew with getKategorienList, so every enumeration goes back
        /// to the native list.
        /// </summary>
        public static IEnumerable<string> AllCategories
            => StringList(getKategorienList);

        /// <summary>
        /// Count() walks AllCategories to its end, so each read of this property triggers a fresh
        /// native list query.
        /// </summary>
        public static int CountAllCategories => AllCategories.Count();

        public static IEnumerable<string> Urheber
        {
            // An iterator: nothing runs until a caller enumerates it, and each enumeration repeats
            // the native call.
            get 
            {
                if (DefaultDatenbankverzeichnis == null)
                    yield break;
                // The empty string is yielded before any native entry, so once the null guard
                // passes the sequence always holds at least one element.
                yield return "";
                foreach (var u in StringList(getUrheberList))
                    yield return u;
            }
        }

        #region Markierte Bilder
        public static IEnumerable<uint> MarkierteBilder
        {
            get
            {
                if (DefaultDatenbankverzeichnis == null)
                    yield break;
                // The results file name plus " - bearbeitet" is passed as sortSelect. For example,
                // with C:\app as the current directory that is C:\app\query - bearbeitet. Null
                // entries are skipped. Each remaining entry goes through ParseOrDefault with
                // InvalidId as the default and is then cast to uint.
                foreach (var id
                    in StringList(GetIDsMarked, MiveniaQueryResultsfilename + " - bearbeitet"))
                    if (id != null)
                        yield return (uint) ParseOrDefault(id, InvalidId);
            }
        }

           #endregion

            #region - alte
        public static IEnumerable<string> BetroffenePersonen
        {
            get
            {
                // This guard checks s_Datenbankverzeichnis, unlike the Urheber and MarkierteBilder
                // guards, which check DefaultDatenbankverzeichnis.
                if (s_Datenbankverzeichnis == null)
                    yield break;
                // s_Datenbankdateiname is passed as sortSelect. Unlike Personen, no leading empty
                // entry is yielded.
                foreach (var p in StringList
                    (getPersonListWithAgreement, s_Datenbankdateiname))
                    yield return p;
            }
        }

        public static IEnumerable<string> Personen
        {
            get
            {
                if (s_Datenbankverzeichnis == null)
                    yield break;
                // A leading empty string comes before the native person entries, just as in
                // Urheber.
                yield return "";
                // Passes the same s_Datenbankdateiname argument as BetroffenePersonen, but with
                // getPersonList instead of the with-agreement list.
                foreach (var p in StringList(getPersonList, s_Datenbankdateiname))
                    yield return p;
            }
        }
        #endregion

        public static IEnumerable<uint> Agreements
        {
            get
            {
                if (DefaultDatenbankverzeichnis == null)
                    yield break;
                // Handled like MarkierteBilder: null entries are dropped, and the rest are parsed
                // with InvalidId as the default and cast to uint.
                foreach (var k
                    in StringList(getDsgvoAgreementList))
                    if (k != null)
                        yield return (uint) ParseOrDefault(k, InvalidId);
            }
        }

        /// <summary>
        /// Count() enumerates Agreements completely, and so calls the native list again, each time
        /// this is read. The int count is then cast to uint.
        /// </summary>
        public static uint CountAgreements => (uint) Agreements.Count();
        #endregion

        #endregion

        #region kaskadierend gefilterte Schlagwortauswahlen

        #endregion

        #region Dateipfad aller externen Exportstöcke

        #endregion

        #region Spracheinstellungen

        #endregion

        #region Datensatzhilfe

        #region Führende Elemente

        #endregion

        #endregion

        #endregion

        #endregion

        #region Suchkontext eines Bildes

        /// <summary>
        /// Holds one picture's attributes in private fields and exposes them only through getters.
        /// The uint flash, colour, size and urgency values are turned into strings there, while the
        /// ids and counters stay uint.
        /// </summary>
        private class SearchContext
        {
            private string m_origfilename;
            private string m_text;
            private uint m_id;
            private string m_schlagworte;
            private string m_kategorien;
            private string m_orte;
            private string m_personen;
            private string m_datmade;
            private string m_autor;
            private string m_kuenstler;
            private string m_kunstTitel;
            private string m_kunstDatum;
            private string m_einfuegeDatum;
            private string m_dbEinfuegeDatum;
            private string m_marke;
            private string m_modell;
            private string m_zeit;
            private string m_blende;
            private string m_fokus;
            private string m_belichtung;
            private string m_brennweite;
            private string m_extension;
            private string m_resolution;
            private string m_iptcAutor;
            private string m_iptcCaption;
            private string m_iptcInfos;
            private string m_iptcAutorname;
            private string m_iptcTitel;
            private string m_iptcRights;
            private string m_iptcSource;
            private string m_iptcObjectname;
            private string m_iptcCity;
            private string m_iptcState;
            private string m_iptcCountry;
            private string m_iptcCode;
            private string m_iptcCopyright;
            private uint m_blitz;
            private uint m_farbe;
            private uint m_kbytes;
            private uint m_iptcUrgency;
            private uint m_groupId;
            private uint m_src;
            private uint m_magAlb;
            private uint m_diaBild;
            private uint m_mark;
            private uint m_order;
            private uint m_countDoubletten;
            private uint m_idWebUser;
            private uint m_rating;
            private string m_loginWebUser;
            private string m_nameWebUser;
            private string m_lastNameWebUser;
            private bool m_isVideo;
            private bool m_isDocument;

            public string BildSchlagworte => m_schlagworte;
            public string BildKategorien => m_kategorien;
            public string BildOrte => m_orte;
            public string BildPersonen => m_personen;
            public string BildDatmade => m_datmade;
            public string BildText => m_text;
            public string BildAutor => m_autor;
            /// <summary>
            /// Replaces umlauts and ß with two-letter forms, for example Müller becomes Mueller and
            /// Strauß becomes Strauss. A null author gives null through the ?. operator.
            /// </summary>
            public string BildAutorOhneUmlaute => m_autor?
                .Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue")
                .Replace("Ä", "Ae").Replace("Ö", "Oe").Replace("Ü", "Ue")
                .Replace("ß", "ss");
            public string BildKuenstler => m_kuenstler;
            public string BildKunstTitel => m_kunstTitel;
            public string BildKunstDatum => m_kunstDatum;
            public string BildEinfuegeDatum => m_einfuegeDatum;
            public string BildDBeinfuegeDatum => m_dbEinfuegeDatum;
            public string BildMarke => m_marke;
            public string BildModell => m_modell;
            public string BildZeit => m_zeit;
            public string BildBlende => m_blende;
            public string BildFokus => m_fokus;
            public string BildBelichtung => m_belichtung;
            public string BildBrennweite => m_brennweite;
            public string BildExtension => m_extension;
            public string BildResolution => m_resolution;
            public string BildIptcAutor => m_iptcAutor;
            public string BildIptcCaption => m_iptcCaption;
            public string BildIptcInfos => m_iptcInfos;
            public string BildIptcAutorname => m_iptcAutorname;
            public string BildIptcTitel => m_iptcTitel;
            public string BildIptcRights => m_iptcRights;
            public string BildIptcSource => m_iptcSource;
            public string BildIptcObjectname => m_iptcObjectname;
            public string BildIptcCity => m_iptcCity;
            public string BildIptcState => m_iptcState;
            /// <summary>
            /// Returns m_iptcCountry.
            /// </summary>
            public string BildIptcCounty => m_iptcCountry;
            public string BildIptcCode => m_iptcCode;
            public string BildIptcCopyright => m_iptcCopyright;
            /// <summary>
            /// uint.ToString() with the default format gives plain digits without group separators,
            /// for example 1024 gives "1024".
            /// </summary>
            public string BildBlitz => m_blitz.ToString();
            public string BildFarbe => m_farbe.ToString();
            public string BildKBytes => m_kbytes.ToString();
            public string BildIptcUrgency => m_iptcUrgency.ToString();
            public uint BildId => m_id;
            public uint BildGroupId => m_groupId;
            public uint BildSrc => m_src;
            public uint BildMagAlb => m_magAlb;
            public uint BildDiaBild => m_diaBild;
            public uint BildMark => m_mark;
            public uint BildOrder => m_order;
            public uint BildCountDoubletten => m_countDoubletten;
            public uint BildIdWebUser => m_idWebUser;
            public string BildLoginWebUser => m_loginWebUser;
            public string BildNameWebUser => m_nameWebUser;
            public string BildLastNameWebUser => m_lastNameWebUser;
            public string BildOrigfilename => m_origfilename;
            public bool IsVideo => m_isVideo;
            public bool IsDocument => m_isDocument;
        }

        #endregion

        #region Java: static / implements

        #endregion

        #region Java: native

        #endregion
    }
}
