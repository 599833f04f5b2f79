using System;
using System.IO;
using System.Xml;

using com.mivenia.framework.common;
using com.mivenia.framework.common.logging;

using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Metadata;
using TiffFile = Atalasoft.Imaging.Codec.Tiff.TiffFile;
using TiffDirectory = Atalasoft.Imaging.Codec.Tiff.TiffDirectory;

using Shell32;

namespace com.mivenia.gfx.dialogs
{
  /// <summary>
  /// Das Formular repraesentiert die Formularanwendung und stellt eine Koimmunikationsschnittstell zum Gfx-Quergschnitt dar.
  /// </summary>
  public partial class DlgGfxMain : System.Windows.Forms.Form
  {

    /// <summary>
    /// Uebertraegt die IPTC Daten aus einer Quelldatei into eine Zieldatei.
    /// </summary>
    /// <param name="fileNameSrc"> Gibt den Quellpfad an.</param>
    /// <param name="fileNameDst">Gibt den Zielpfad an.</param>
    /// <param name="strObjektbeschreibung">Ist die Objektbeschreibung des Bildes.</param>
    /// <param name="strAutor">Ist der Textautor des Bildes.</param>
    /// <param name="strUeberschrift">Ist die Überschrift des Bildes.</param>
    /// <param name="strHinweise">Ist ein Urheber spezifisches Feld.</param>
    /// <param name="strSchlagworte">Sind zusätzliche Beschreibungen oder Schlüsselwörter zum Suchen des Bildes.</param>
    /// <param name="strKategorien">Ist eine Kategorie des Bildes.</param>
    /// <param name="strAutorname">Ist der Name des Fotografen.</param>
    /// <param name="strTitel">Stellt den Titel des Bildes.</param>
    /// <param name="strRechte">Gibt alle Copyrights des Bildes an.</param>
    /// <param name="strQuelle">Beschreibt den Namen des Besitzers von dem der
    /// Bild kreiiert wurde.</param>
    /// <param name="strObjektname">Ist eine zusätzliche Tiltelbeschreibung des Bild. Kann und wird sich von dem Titel unterscheiden.</param>
    /// <param name="strErstellungsdatum">Ist das Datum an dem das Bild kreiiert wurde.Dazu gehört das Datum und die wenn mehr benötigt wird auch die Uhrzeit.
    /// 	<br/>
    /// Datumsformat -&gt;DDMMYYYY
    /// 	<br/>
    /// Zeitformat  -&gt;HHMMSS+GMT [am Ende ein Zeichen]</param>
    /// <param name="strOrte">Ist der Ort aus dem das Bild stammt oder an dem das foto geschossen wurde.
    /// Du hast die Möglichkeit in diesem Eintrag mehr als einen Ort einzutragen.
    /// Jedoch benötigt man diese IPTC-Ausführung nicht.
    /// In diesem Fall wird nur der erste Eintrag(Ort) genommen.</param>
    /// <param name="strStaat">Stellt den Staat des Ortes dar.Ort muss vorher jedoch extra angegeben sein.</param>
    /// <param name="strLand">Ist das Land des Ortes.Ort muss vorher jedoch extra angegeben sein.</param>
    /// <param name="strAuftraggeberCode">Ist ein ungenutzes Feld für Personen, die das Bild abschicken.
    /// (In bereits ausgefüllten IPTC-Eigenschaften kann und muss man hier die DocID eintragen.)</param>
    /// <param name="strCopyrightVermerk">Stellt den Vermerk zu dem Urheberrechten dar. (Dient nur zu Informationszwecken!)
    /// Dieser Tag gibt an, welche Restrictions an dem Bild gehängt sind für die lizenzierten Benutzer.Wie zum Beispiel, dass es
    /// nicht mehr als ein mal publiziert werden darf.
    /// </param>
    /// <param name="strDringlichkeit">Stellt die Dringlichkeit des Bildes dar.
    /// Wird für den schnellen Fluss der Informationsbeschaffung benötigt.
    /// Recht simpler Tag.
    /// </param>
    private void TransferIptcData(string fileNameSrc, string fileNameDst, string strObjektbeschreibung, string strAutor, string strUeberschrift, string strHinweise, string strSchlagworte,
                                  string strKategorien, string strAutorname, string strTitel, string strRechte, string strQuelle, string strObjektname, string strErstellungsdatum, string strOrte,
                                  string strStaat, string strLand, string strAuftraggeberCode, string strCopyrightVermerk, string strDringlichkeit)
    {
      using (LogManager.GetTracer(Logger))
      {
        if (File.Exists(fileNameSrc) == false)
        {
          throw new Exception("TransferIptcData: Quelldatei: " + fileNameSrc + " existiert nicht");
        }

        // These fields are set before anything else so that the type switch further down and
        // GetEncoder both see the type of this source file.
        _currentImagePath = fileNameSrc;
        _currentImageType = RegisteredDecoders.GetImageInfo(_currentImagePath).ImageType;

        // Zu ermitteln der IPTC-Data aus der Orginaldatei.
        ExifParser exifParser = new ExifParser();
        IptcParser iptcParser = new IptcParser();
        // Exif and IPTC are read from the original file before it is rewritten, so both can be
        // carried over into the new file.
        ExifCollection exif = (exifParser.ParseFromImage(fileNameSrc));
        IptcCollection iptc = (iptcParser.ParseFromImage(fileNameSrc));

        //Add/Replace
        int i = 0;
        // Each comma-separated entry becomes its own IPTC record, indexed from 0. A null strOrte
        // throws here, and an empty string still produces one empty entry at index 0.
        string[] arrORTE = strOrte.Split(',');
        foreach (string strOrt in arrORTE)
        {
          AddIptc(ref iptc, 2, IptcCity, i, strOrt);
          i++;
        }

        i = 0;
        string[] arrSCHLAGWORTE = strSchlagworte.Split(',');
        foreach (string strSchlagwort in arrSCHLAGWORTE)
        {
          AddIptc(ref iptc, 2, IptcKeyword, i, strSchlagwort);
          i++;
        }

        i = 0;
        string[] arrKATEGORIEN = strKategorien.Split(',');
        foreach (string strKategorie in arrKATEGORIEN)
        {
          AddIptc(ref iptc, 2, IptcSupplementalCategories, i, strKategorie);
          i++;
        }

        // The single-value fields are always written at index 0, so each replaces an existing
        // entry of the same ID instead of adding another.
        AddIptc(ref iptc, 2, IptcCaptionWriter, 0, strAutor); //Autor/Bildnachweis
        AddIptc(ref iptc, 2, IptcHeadline, 0, strUeberschrift); //uberschrift
        AddIptc(ref iptc, 2, IptcSpecialInstructions, 0, strHinweise); //hinweise
        AddIptc(ref iptc, 2, IptcByline, 0, strAutorname); //autor_name
        AddIptc(ref iptc, 2, IptcBylineTitle, 0, strTitel); // titel
        AddIptc(ref iptc, 2, IptcCredits, 0, strRechte); // rechte
        AddIptc(ref iptc, 2, IptcSource, 0, strQuelle); //quelle
        AddIptc(ref iptc, 2, IptcObjectName, 0, strObjektname);
        AddIptc(ref iptc, 2, IptcState, 0, strStaat); //bundesland
        AddIptc(ref iptc, 2, IptcCountry, 0, strLand); //land
        AddIptc(ref iptc, 2, IptcOriginalTransmissionReference, 0, strAuftraggeberCode); //auftraggebercode
        AddIptc(ref iptc, 2, IptcCopyrightNotice, 0, strCopyrightVermerk); // copyright
        AddIptc(ref iptc, 2, IptcPriority, 0, strDringlichkeit); //dringlichkeit
        AddIptc(ref iptc, 2, IptcCaption, 0, strObjektbeschreibung); //objektbeschreibung
        DateTime? erstellt = StringTools.UmwandelnZuDatum(strErstellungsdatum);
        AddIptc(ref iptc, 2, IptcDateCreated, 0, erstellt.HasValue ? erstellt.Value.ToString("yyyyMMdd") : ""); // CCYYMMDD
        //Ende add/Replace

        switch (_currentImageType)
        {
          case ImageType.Jpeg:
          {
            //If we can read markers, read and update all existing markers (especially do not overwrite JFIF-marker). Pass them as JpegMarkerCollection to JpegEncoder and save.
            ////
            //extra for jpg
            ////
            JpegMarkerCollection jpegMarkers = new JpegMarkerCollection(fileNameSrc);
            JpegEncoder encoder = new JpegEncoder();
            encoder.IptcTags = iptc;
            encoder.ComText = new ComTextCollection();
            // The loop stops at the first Application1Exif marker it removes, so the collection is
            // never enumerated again after being changed; a second Exif marker, if present, stays
            // in place.
            foreach (JpegMarker marker in jpegMarkers)
            {
              if (marker.Type == JpegMarkerTypes.Application1Exif)
              {
                //vorhandenen Exif-Marker entfernen, er wird unten neu geschrieben
                jpegMarkers.Remove(marker);
                break;
              }
            }
            encoder.AppMarkers = jpegMarkers;

            if (exif != null)
            {
              if (encoder.AppMarkers == null)
                encoder.AppMarkers = new JpegMarkerCollection();
              //die Orientierung soll nicht verändert werden unabhängig ob es ein Drehung ist
              ExifCollection newExif = new ExifCollection();
              foreach (ExifTag tag in exif)
              {
                // Tag 0x927C is left out of the rebuilt Exif block; every other tag is copied
                // unchanged, so the orientation value stays as it was.
                if (tag.ID != 0x927C) // entspricht dem TiffTagMakerNote, der einen Bug in der ExifCollection hat.
                  newExif.Add(tag);
              }

              // A failure while serialising Exif only drops the Exif marker; the IPTC tags and the
              // other markers are still written.
              try
              {
                byte[] exifBytes = newExif.ToByteArray();
                if (exifBytes != null)
                  encoder.AppMarkers.Add(new JpegMarker(JpegMarkerTypes.Application1Exif, exifBytes));
              }
              catch (Exception)
              {
                Logger.Info("Exifcollecttion wurde nicht übertragen.");
              }
            }

            // test using a temp file b/c cant use same file as source and dest
            if (fileNameSrc.Equals(fileNameDst))
            {
              // GetRandomFileName gives only a name, so the temporary file is created in the
              // current working directory, not beside the source; File.Move may then have to cross
              // volumes.
              fileNameDst = Path.GetRandomFileName();
              Logger.Debug("Verwende Zwischendatei " + fileNameDst);
              encoder.CopyJpegWithNewMarkers(fileNameSrc, fileNameDst);
              // Delete must come before Move, because File.Move fails when the target already
              // exists. If the process stops between the two calls, only the temporary file
              // remains.
              File.Delete(fileNameSrc);
              File.Move(fileNameDst, fileNameSrc);
            }
            else
            {
              encoder.CopyJpegWithNewMarkers(fileNameSrc, fileNameDst);
            }
            break;
          }

          case ImageType.Tiff:
          {
            string ziel = fileNameDst;
            using (FileStream fsSrc = new FileStream(fileNameSrc, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
              // For TIFF the output always goes through a temporary file, which then becomes
              // the destination.
              fileNameDst = Path.GetRandomFileName();
              Logger.Debug("Verwende Zwischendatei " + fileNameDst);

              using (FileStream fsDst = new FileStream(fileNameDst, FileMode.Create, FileAccess.Write, FileShare.Write))
              {
                // converted starts empty and receives only the IPTC tag below, so at most one tag
                // is merged into the first directory.
                TiffTagExtendedCollection converted = new TiffTagExtendedCollection(new TiffTagCollection());
                TiffFile TIFF_outfile = new TiffFile();
                TIFF_outfile.Read(fsSrc);

#pragma warning disable 612,618
                // Only the first directory is given new metadata; any further pages are saved as
                // they were read.
                TiffDirectory wi = TIFF_outfile.Images[0];
#pragma warning restore 612,618
                ////
                //EXIF-Daten vom Bild in den Bild-Stream uebertragen
                ////
                if (exif != null)
                {
                  wi.ExifTags = exif;
                }

                if (iptc != null && iptc.Count > 0)
                {
                  ////
                  //IPTC-Daten kreieren und in den Bildstream uebertragen
                  ////
                  converted.Add(new TiffTagExtended(new TiffTag(0x83BB, iptc.CreateIptcDataBlock(), TiffTagDataType.Byte)));

                  //Man verhindert mit dem Entfernen, das Daten doppelt kmmen 
                  foreach (TiffTag tag in wi.Tags)
                  {
                    //8649 = IPTC 2nd IFD (PlugIn binary data, position 34377)
                    if (tag.ID == 0x8649)
                    {
                      // The loop breaks right after Remove so that the collection is not
                      // enumerated again after it has been changed.
                      wi.Tags.Remove(tag);
                      break;
                    }
                  }
                }

                foreach (TiffTag metaData in converted)
                {
                  MergeTagInto(metaData, wi.Tags);
                }

                TIFF_outfile.Save(fsDst);
              }
            }

            // The destination, which may be the source, is replaced only after both streams are
            // closed by the using blocks; deleting the file while it is still open would fail.
            File.Delete(ziel);
            File.Move(fileNameDst, ziel);
            break;
          }

          case ImageType.Gif:
          default:
            // Other formats, GIF among them, are only re-encoded to fileNameDst; the IPTC
            // collection built above is not written for them.
            using (AtalaImage image = new AtalaImage(fileNameSrc))
            {
              image.Save(fileNameDst, GetEncoder(_currentImageType), null);
            }
            break;
        }
      }
    }

    /// <summary>
    /// Ermittelt eine erweiterte Dateieinstellung
    /// </summary>
    /// <param name="item">Stellt das Elternobjekt dar</param>
    /// <param name="idItem">Idendifiziert das Eigenschaftselement</param>
    /// <param name="separator">Trennzeichen bei multiplen Einträgen</param>
    private static string GetExtendedProperty(Shell32.ShellFolderItem item, int idItem, char separator)
    {
      using (LogManager.GetTracer(Logger))
      {
        string result = "";

        try
        {
          string property = PropertyAccessor + idItem;
          // The Shell returns either one string or a string array for properties that hold several
          // values, and the array case is joined with separator. With the array {"a","b"} and ','
          // the result is "a,b".
          object value = ((FolderItem2) item).ExtendedProperty(property);
          if (value != null)
          {
            string[] arr = value as string[];
            if (arr == null)
            {
              string str = value as string;
              if (str != null)
              {
                result = str;
              }
            }

            if (arr != null)
            {
              foreach (string item1 in arr)
              {
                // An empty first element leaves result empty, so the next element starts the
                // string with no leading separator.
                if (string.IsNullOrEmpty(result))
                {
                  result = item1;
                }
                else
                {
                  result += separator + item1;
                }
              }
            }

          }
        }
        catch (Exception exc)
        {
          Logger.Warn("Problem beim Lesen des erweiterten Dateiattributes: " + idItem + " : " + exc.Message);
        }

        if (!string.IsNullOrEmpty(result))
        {
          result = result.Trim();
        }
        return result;
      }
    }

    /// <summary>
    /// Ermittl ein Datei-Attribut aus der Datei
    /// </summary>
    private bool GetFileInfos(string fileName)
    {
      using (LogManager.GetTracer(Logger))
      {
        try
        {
          ////
          //Attribute vom Shell32-Dll ermitteln
          ////
          Shell32.Shell shell = new Shell32.ShellClass();
          Shell32.Folder folder = shell.NameSpace(Path.GetDirectoryName(fileName));
          Shell32.FolderItem folderitem = folder.ParseName(Path.GetFileName(fileName));
          Shell32.ShellFolderItem item = (Shell32.ShellFolderItem) folderitem;
          // The numbers 2 to 7 are column indices appended to PropertyAccessor. Keywords and
          // categories are joined with commas so that they match the comma-separated reply fields.
          _fileInfoTitle = GetExtendedProperty(item, 2, ' ');
          _fileInfoSubject = GetExtendedProperty(item, 3, ' ');
          _fileInfoAuthor = GetExtendedProperty(item, 4, ' ');
          // The author is normalised here once, so the fallback in DoGetIptcData already receives
          // the "Last,First" form.
          _fileInfoAuthor = CorrectPersonName(_fileInfoAuthor);
          _fileInfoKeywords = GetExtendedProperty(item, 5, ',');
          _fileInfoComment = GetExtendedProperty(item, 6, ' ');
          _fileInfoCategories = GetExtendedProperty(item, 7, ','); //Dateiattribut category
          return true;
        }
        catch (Exception exc)
        {
          Logger.Warn("Problems accessing detail file attributes: " + exc.Message);
        }

        return false;
      }
    }

    /// <summary>
    /// Prüft, ob aus dem Feld "Personenname" ein "Nachname Vorname" gemacht werden kann.
    /// </summary>
    private static string CorrectPersonName(string name)
    {
      using (LogManager.GetTracer(Logger))
      {
        if (string.IsNullOrEmpty(name))
        {
          return string.Empty;
        }
        // A name containing a comma is accepted only with exactly one comma, and the parts are
        // trimmed. "A , B" becomes "A,B", while "A,B,C" is discarded and gives "".
        if (name.Contains(","))
        {
          string[] names = name.Split(new char[] {','});
          if (names.Length == 2)
          {
            return names[0].Trim() + "," + names[1].Trim();
          }
          else
          {
            Logger.Warn("Personenname '" + name + "' wurde entfernt, da er nicht der Vorgabe Vorname,Nachname entspricht.");
            return string.Empty;
          }
        }
        else
        {
          string pname = name.Trim();
          if (!pname.Contains(" "))
          {
            // A single word is given the placeholder "unbekannt" in front of it, so "Meier"
            // becomes "unbekannt,Meier".
            return "unbekannt," + name.Trim();
          }
          string[] names = pname.Split(new char[] {' '});
          if (names.Length == 2)
          {
            return names[0].Trim() + "," + names[1].Trim();
          }
          else
          {
            // With more than two words only the last two are kept, so "Hans Peter Meier" becomes
            // "Peter,Meier". Because Split is called on ' ', double spaces create empty parts.
            string convName = names[names.Length - 2].Trim() + "," + names[names.Length - 1].Trim();
            Logger.Warn("Personenname '" + name + "' wurde umgewandelt in " + convName);
            return convName;
          }

        }
      }
    }

    /// <summary>
    /// Ermittelt die IPTC-Daten der Bild-Datei.
    /// Fehlen IPTC-Daten, werden die XMP-Daten ausgewertet; leere Felder werden mit den Dateiattributen ergänzt.
    /// </summary>
    /// <param name="args">Dateipfad, gefolgt von '#'</param>
    /// <param name="reply">Die durch '#' getrennten Felder oder eine Fehlermeldung</param>
    private int DoGetIptcData(string args, out string reply)
    {
      using (LogManager.GetTracer(Logger))
      {
        reply = "ERROR# - Fehler beim Ermitteln der IPTC-Daten." +
                "Details finden Sie in der Diagnose des Gfx-Kernels.";
        // The path is everything before the first '#', and whatever follows it is ignored. Without
        // any '#' the call returns an error code and the default error reply.
        int i = args.IndexOf('#');
        if (i == -1)
        {
          DiagnoseError("[GetIPTCData] Argumente nicht in korrekter Form!");
          Logger.Debug("Argumente: " + args);
          return FunctionCodeIpcError;
        }

        string fileNameSrc = UncRemoveDoubleSlashes(args.Substring(0, i));
        Logger.Info("Ermitteln der IPTC-Daten aus Datei " + fileNameSrc);
        // The file-info fields are cleared first so that values from a previous file are never
        // used when GetFileInfos fails part way through.
        _fileInfoAuthor = "";
        _fileInfoTitle = "";
        _fileInfoComment = "";
        _fileInfoKeywords = "";
        _fileInfoCategories = "";
        _fileInfoSubject = "";
        bool fileInfoExists = GetFileInfos(fileNameSrc);

        try
        {
          ////
          //eigentliches Ermitteln der IPTC-Daten aus dem Bild
          ////
          string objektbeschreibung = "";
          string assistenten = "";
          string ueberschrift = "";
          string hinweise = "";
          string schlagworte = "";
          string kategorie = "";
          string autorName = "";
          string titel = "";
          string rechte = "";
          string quelle = "";
          string objektName = "";
          string erstellungsdatum = "";
          string orte = "";
          string staat = "";
          string land = "";
          string auftraggeberCode = "";
          string copyrightVermerk = "";
          string dringlichkeit = "";
          string aName = "";

          // The XMP and Exif extras are read before IPTC, so the IPTC loop below appends keywords,
          // categories and cities to these values instead of replacing them.
          if (!_fastExif)
          {
            ////
            //Ein paar XMP-Werte auf zu lösen, bei denen ich weiß, dass Ihnen die IPTC-Felder fehlen.
            ////
            com.mivenia.metadata.ExifAnalyzer analyzer = new com.mivenia.metadata.ExifAnalyzer(fileNameSrc);
            string rating = analyzer.GetTagByNameAndSectionIgnoreCase("Rating", "XMP");
            if (!string.IsNullOrEmpty(rating) && rating != "0")
            {
              if (schlagworte.Length > 0)
                schlagworte += ",RATING:" + rating;
              else
                schlagworte = "RATING:" + rating;
            }
            string label = analyzer.GetTagByNameAndSectionIgnoreCase("Label", "XMP");
            if (!string.IsNullOrEmpty(label))
            {
              label = ConvertStringFromMac(label);
              if (kategorie.Length > 0)
              {
                kategorie += "," + CleanString(label, 29);
              }
              else
              {
                kategorie = CleanString(label, 29);
              }
            }
            aName = analyzer.GetTagByNameAndSectionIgnoreCase("Artist", "EXIF");
            if (!string.IsNullOrEmpty(aName))
            {
              aName = ConvertStringFromMac(aName);
            }
            string locationName = analyzer.GetTagByNameAndSectionIgnoreCase("Sub-Location", "IPTC");
            if (!string.IsNullOrEmpty(locationName))
            {
              locationName = ConvertStringFromMac(locationName);
              if (orte.Length > 0)
              {
                orte += "," + CleanString(locationName, 64);
              }
              else
              {
                orte = CleanString(locationName, 64);
              }
            }
          }

          IptcParser iptc_parser = new IptcParser();
          IptcCollection iptc = iptc_parser.ParseFromImage(fileNameSrc);
          // The code page is set from the collection before any tag.Data is read in the loop
          // below.
          DetermineIptcCodePage(iptc);

          if (iptc.Count > 0)
          {
            Logger.Info("Es wurden IPTC-Daten gefunden.");
            foreach (IptcTag tag in iptc)
            {
              // Section 1 tags are skipped; only records from the other sections fill the reply
              // fields.
              if (tag.Section != 1)
              {
                switch (tag.ID)
                {
                  case IptcCaption: //CLASSIC: BILDTITEL(25) 
                    objektbeschreibung = CleanString(tag.Data, 254);
                    break; //IPTC-Data-Name: Titel

                  case IptcCaptionWriter: //CLASSIC: Autor(47), IPTC_DATA_NAME:COPYRIGHT
                    assistenten = CleanString(tag.Data, 31);
                    break;

                  case IptcSpecialInstructions:
                    hinweise = tag.Data;
                    break;

                  case IptcKeyword: //CLASSIC(139): kyword 
                  {
                    string strTemp = CleanString(tag.Data, 59);
                    if (schlagworte.Length > 0)
                      schlagworte += ","; //bei mehreren schlagworten muss man bei der classic programmierung ", " angeben
                    schlagworte += strTemp; //CLASSIC: Schlagworte, IPTC_DATA_NAME: STICHWOERTER
                    break;
                  }

                  case IptcCategory:
                  case IptcSupplementalCategories: //Kategorie(2)
                  {
                    string strTemp = CleanString(tag.Data, 29);
                    if (kategorie.Length > 0)
                      kategorie += "," + strTemp;
                    else
                      kategorie = strTemp;
                    break;
                  }

                  case IptcCity:
                  {
                    //CLASSIC: LOCATION(1)
                    string strTemp = CleanString(tag.Data, 64);
                    if (orte.Length > 0)
                      orte += "," + strTemp;
                    else
                      orte = strTemp;
                    break;
                  }

                  case IptcDateCreated: // CCYYMMDD, read as dd.mm.yyyy
                    erstellungsdatum = tag.Data.Length == 8 ? tag.Data.Substring(6, 2) + "." + tag.Data.Substring(4, 2) + "." + tag.Data.Substring(0, 4) : tag.Data;
                    break;

                  case IptcCountry:
                    land = CleanString(tag.Data, 63);
                    break;

                  case IptcByline: //Classic-Autor 
                    autorName = CleanString(tag.Data, 59);
                    break;

                  case IptcBylineTitle: //Title of Author
                    titel = CleanString(tag.Data, 31);
                    break;

                  case IptcHeadline:
                    ueberschrift = CleanString(tag.Data, 254);
                    break;

                  case IptcObjectName:
                    objektName = CleanString(tag.Data, 63);
                    break;

                  case IptcPriority:
                    dringlichkeit = tag.Data;
                    break;

                  case IptcOriginalTransmissionReference:
                    auftraggeberCode = tag.Data;
                    break;

                  case IptcCopyrightNotice:
                    copyrightVermerk = CleanString(tag.Data, 127);
                    break;

                  case IptcState:
                    staat = CleanString(tag.Data, 31);
                    break;

                  case IptcCredits:
                    rechte = CleanString(tag.Data, 31);
                    break;

                  case IptcSource:
                    quelle = CleanString(tag.Data, 31);
                    break;
                }
              }
            }
          }
          else //kein iptc - nach xmp suchen
          {
            try
            {
              XmpParser XMPParser = new XmpParser();

              XmlDocument xmlColl = XMPParser.ParseFromImage(fileNameSrc);
              if (xmlColl != null)
              {
                com.mivenia.gfx.xmp.XmpMetadata xmpData = new com.mivenia.gfx.xmp.XmpMetadata(xmlColl);
                Logger.Info("Es wurden IPTC-Daten in der XMP Sektion gefunden.");

                //CLASSIC: Bildtitel (120)
                if (!String.IsNullOrEmpty(xmpData.XmpDcMetadata.Description))
                  objektbeschreibung = xmpData.XmpDcMetadata.Description;

                //title
                if (!String.IsNullOrEmpty(xmpData.XmpDcMetadata.Title))
                  objektName = xmpData.XmpDcMetadata.Title;

                //CLASSIC: Autor(122)
                if (!String.IsNullOrEmpty(xmpData.XmpDcMetadata.Creator))
                  assistenten = xmpData.XmpDcMetadata.Creator;
                else if (!string.IsNullOrEmpty(xmpData.XmpDcMetadata.Publisher))
                  assistenten = xmpData.XmpDcMetadata.Publisher;
                else
                  assistenten = aName;
                //CLASSIC: Überschrift(105)
                if (!String.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.Headline))
                  ueberschrift = xmpData.XmpPhotoshopMetadata.Headline;

                //Arbeitsanweisungen(40) - instructions
                if (!String.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.Instructions))
                  hinweise = xmpData.XmpPhotoshopMetadata.Instructions;

                //dc_subject(25)
                if (!String.IsNullOrEmpty(xmpData.XmpDcMetadata.Subject))
                {
                  schlagworte = xmpData.XmpDcMetadata.Subject; //default
                  // XMP lists that are separated with ';' are changed to ',' so that they match
                  // the comma format of the IPTC path.
                  schlagworte = schlagworte.Replace(';', ','); //wenn multiple-value           
                }
                //photoshop_category(15)
                if (!String.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.Category))
                {
                  kategorie = xmpData.XmpPhotoshopMetadata.Category;
                  kategorie = kategorie.Replace(';', ',');
                }

                if (!String.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.SupplementalCategories))
                {
                  if (!string.IsNullOrEmpty(kategorie))
                    kategorie += ",";

                  kategorie += xmpData.XmpPhotoshopMetadata.SupplementalCategories; //default
                  kategorie = kategorie.Replace(';', ',');
                }

                if (!string.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.AuthorsPosition))
                {
                  titel = xmpData.XmpPhotoshopMetadata.AuthorsPosition;
                }

                //rechte dc_rights(125)
                if (!String.IsNullOrEmpty(xmpData.XmpDcMetadata.Rights))
                  rechte = xmpData.XmpDcMetadata.Rights;

                //quelle
                if (!String.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.Source))
                  quelle = xmpData.XmpPhotoshopMetadata.Source;

                //exif date time original(14)
                if (!String.IsNullOrEmpty(xmpData.XmpExifMetadata.DateTimeOriginal))
                  erstellungsdatum = xmpData.XmpExifMetadata.DateTimeOriginal;//default 

                //Location (orte)
                if (!String.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.City))
                {
                  orte = xmpData.XmpPhotoshopMetadata.City; //default
                  orte = orte.Replace(';', ','); //multiple-value           
                }

                //bundesland
                if (!String.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.State))
                  staat = xmpData.XmpPhotoshopMetadata.State; //bundesland = staat

                //land
                if (!String.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.Country))
                  land = xmpData.XmpPhotoshopMetadata.Country;

                //auftragercode
                if (!String.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.TransmissionReference))
                  auftraggeberCode = xmpData.XmpPhotoshopMetadata.TransmissionReference;

                //copyvermerk
                if (!String.IsNullOrEmpty(xmpData.XmpDcMetadata.Rights))
                  copyrightVermerk = xmpData.XmpDcMetadata.Rights;

                //dringlichkeit
                if (!String.IsNullOrEmpty(xmpData.XmpPhotoshopMetadata.Urgency))
                  dringlichkeit = xmpData.XmpPhotoshopMetadata.Urgency;
              }

            }
            catch (Exception exc1)
            {
              Logger.Warn("Problem bei der Ermittlung der IPTC (xmp) Daten: " + exc1.Message);
            }
          }


          #region Schliesslich bearbeite w ir die einzelnen IPTC - TAGS

          if (string.IsNullOrEmpty(objektbeschreibung))
          {
            if (fileInfoExists)
            {
              objektbeschreibung = _fileInfoSubject;
            }
          }
          // The final limits here apply to every source, IPTC, XMP or file info, because the
          // values from XMP and file info have not been cut to length before this point.
          objektbeschreibung = CleanString(objektbeschreibung, 2000);
          Logger.Info("Objektbeschreibung: " + objektbeschreibung);

          ////
          //Autor
          ////
          if (string.IsNullOrEmpty(assistenten) && fileInfoExists)
          {
            assistenten = _fileInfoAuthor;
          }
          else
          {
            assistenten = CorrectPersonName(assistenten);
          }
          assistenten = CleanString(assistenten, 32);
          Logger.Info("Autor: " + assistenten);

          ////
          //Autorname (salopp auch Bildnachweis / Urheber)
          ////
          if (string.IsNullOrEmpty(autorName) && fileInfoExists)
          {
            autorName = _fileInfoAuthor;
          }
          else
          {
            autorName = CorrectPersonName(autorName);
          }
          autorName = CleanString(autorName, 32);
          Logger.Info("Autorname: " + autorName);

          if (string.IsNullOrEmpty(ueberschrift))
          {
            if (fileInfoExists)
            {
              ueberschrift = _fileInfoTitle;
            }
          }
          ueberschrift = CleanString(ueberschrift, 255);
          Logger.Info("Überschrift: " + ueberschrift);

          ////
          //Bildhinweise
          ////
          if (string.IsNullOrEmpty(hinweise))
          {
            if (fileInfoExists)
            {
              hinweise = _fileInfoComment;
            }
          }
          hinweise = CleanString(hinweise, 255);
          Logger.Info("Hinweise: " + hinweise);

          ////
          //Artikelid (salopp auch Schlagworte)
          ////
          if (string.IsNullOrEmpty(schlagworte))
          {
            if (fileInfoExists)
            {
              schlagworte = _fileInfoKeywords;
            }
          }
          // Keywords, categories and locations have no overall length limit; only the check on the
          // total reply length further down bounds them.
          Logger.Info("Schlagworte: " + schlagworte);

          ////
          //Kategorie
          ////
          if (string.IsNullOrEmpty(kategorie))
          {
            if (fileInfoExists)
            {
              kategorie = _fileInfoCategories;
            }
          }
          Logger.Info("Kategorien: " + kategorie);

          ////
          //Abteilung(salopp auch Titel)
          ////
          titel = CleanString(titel, 32);
          Logger.Info("Titel: " + titel);

          ////
          //Redaktion (salopp auch Rechte)
          ////
          rechte = CleanString(rechte, 32);
          Logger.Info("Rechte: " + rechte);

          ////
          // Code der Meldung (salopp auch Quelle)
          ////
          quelle = CleanString(quelle, 32);
          Logger.Info("Quelle: " + quelle);

          ////
          //Empfänger (salopp auch Objektname)
          ////
          if (string.IsNullOrEmpty(objektName))
          {
            if (fileInfoExists)
            {
              objektName = _fileInfoSubject;
            }
          }
          objektName = CleanString(objektName, 64);
          Logger.Info("Objektname: " + objektName);
          ////
          //Datum der Erstellung
          ////
          if (!string.IsNullOrEmpty(erstellungsdatum) && erstellungsdatum.Length >= 10)
          {
            DateTime? dt = StringTools.UmwandelnZuDatum(erstellungsdatum);
            if (dt.HasValue)
            {
              //Datum umformatieren
              string strDatum = ConvertDate(dt.Value);
              //Zeit umondeln
              string strZeit = ConvertTime(dt.Value);

              erstellungsdatum = strDatum + " " + strZeit;
              Logger.Info("Erstellungsdatum: " + erstellungsdatum);
            }
            else
            {
              Logger.Info("Erstellungsdatum in ungültigem Format: " + erstellungsdatum);
              erstellungsdatum = "";
            }
          }
          else
          {
            Logger.Info("Erstellungsdatum: nicht verfügbar");
          }

          ////
          //Land und Staat
          ////
          staat = CleanString(staat, 32);
          Logger.Info("Staat: " + staat);
          land = CleanString(land, 64);
          Logger.Info("Land: " + land);

          ////
          //Auftraggeber Code WICHTIG DOCID HAT Briefkasten/ClassicClient
          ////
          auftraggeberCode = CleanString(auftraggeberCode, 32);
          Logger.Info("AuftraggeberCode: " + auftraggeberCode);

          ////
          //Copyright Vermerk (Entscheidung Rechte<->Kundenhinweise)
          ////
          copyrightVermerk = CleanString(copyrightVermerk, 128);
          Logger.Info("CopyrightVermerk: " + copyrightVermerk);

          ////
          //Dringlichkeit
          ////
          dringlichkeit = CleanString(dringlichkeit, 4);
          Logger.Info("Dringlichkeit: " + dringlichkeit);
          #endregion

          // The fields are in a fixed order, 18 in all, each followed by '#'. A '#' inside a value
          // would shift every field after it for the receiver, so the lists taken from XMP or the
          // file lose theirs as the other values do in CleanString.
          schlagworte = schlagworte.Replace("#", string.Empty);
          kategorie = kategorie.Replace("#", string.Empty);
          orte = orte.Replace("#", string.Empty);
          reply = objektbeschreibung + "#" + assistenten + "#" + ueberschrift + "#" + hinweise + "#" + schlagworte +
                  "#" + kategorie + "#" + autorName + "#" + titel + "#" + rechte + "#" + quelle + "#" + objektName +
                  "#" + erstellungsdatum + "#" + orte + "#" + staat + "#" + land + "#" + auftraggeberCode + "#" +
                  copyrightVermerk + "#" + dringlichkeit + "#";
          // A reply that is too long is turned into the generic error reply by the catch block
          // below, not cut short.
          if (reply.Length > MaxMsgSize)
          {
            throw new Exception("Zu viele IPTC Daten");
          }
        }
        catch (Exception exc)
        {
          DiagnoseError("[GetIPTCData] Datei: " + fileNameSrc + " Meldung: " + exc.Message);
          reply = "ERROR# - Fehler beim Ermitteln der IPTC-Daten." +
                  "Details finden Sie in der Diagnose des Gfx-Kernels.";
        }
      }
      // The method returns 0 even when an error occurred; the failure can only be seen from the
      // "ERROR#" prefix in the reply.
      return 0;
    }
  }
}
