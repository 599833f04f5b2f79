
/*
 * Collects shared string constants: registry value names and a registry key path for settings,
 * German user-facing messages (some with composite format placeholders), and lowercase operation
 * and mode keywords. The class holds only constants, so callers read them through the type name,
 * and its public constructor creates an object with no state.
 */
namespace com.mivenia.video.dialogs {
    public class DialogConstans {
        public DialogConstans() {
        }

        /// <summary>
        /// These are names of single registry values only; the key that holds them is not fixed
        /// here.
        /// </summary>
        public const string RegKeyMiveniaVerzeichnisSzenenBilder = "VerzeichnisSzenenbilder";
        public const string RegKeyMiveniaAnzahlSzenenBilder = "AnzahlSzenenbilder";
        public const string RegKeyMiveniaSchwellwertSzenenWechelBilder = "SchwellwertSzenenwechselbilder";
        public const string RegKeyMiveniaSchnellvorlaufFaktor = "SchnellvorlaufFaktor";
        public const string RegKeyMiveniaShouldExplode = "ShouldExplode";
        public const string RegKeyAppleCompatibility = "AppleCompatibility";
        public const string RegKeyIgnoreAutorotate = "IgnoreAutorotate";

        /// <summary>
        /// The verbatim string keeps the backslashes literal; the path is relative, so the caller
        /// picks the registry hive it is opened under.
        /// </summary>
        public const string PicdbRegistryKey = @"Software\VB and VBA Program Settings\PictureDB\picdb";

        public const string AbbruchDurchDenBenutzer = "Abbruch ohne Operation.";
        public const string KonnteThumbnailNichtErzeugen = "Konnte Thumbnail nicht erzeugen.";
        public const string StartOhneArgumente = "Start ohne Argumente";
        /// <summary>
        /// Entries with {0} and {1} are composite format strings, so a caller must supply that many
        /// arguments to string.Format or a similar call.
        /// </summary>
        public const string StartMitDatei = "Start mit Datei '{0}'";
        public const string StartMitDateiUndOptionen = "Start mit Datei '{0}' und Optionen '{1}'";
        public const string DieVideoDateiIstBeschaedigt = "Die Videodatei '{0}' ist beschädigt.";
        public const string KonnteDateiNichtOeffnen = "Konnte Datei '{0}' nicht lesen weil: {1}";
        public const string FehlerBeimOeffnen = "Fehler beim Öffnen";
        public const string KonnteDateiNichtLoeschen = "Konnte {0} {1} nicht löschen.";
        public const string EinstellungenLink = "Einstellungen";

        /// <summary>
        /// All operation keywords are lowercase; any comparison with command-line text is done by
        /// callers, so case handling lies with them.
        /// </summary>
        public const string OperationSilent = "silent";
        public const string OperationRotateLeft = "rotateleft";
        public const string OperationRotateRight = "rotateright";
        public const string OperationExplode = "explode";
        public const string OperationConvert4Web = "convert4web";
        public const string OperationSceneChangeDetection = "scenechangedetection";

        /// <summary>
        /// Mode names are plain keywords and carry no behaviour of their own here.
        /// </summary>
        public const string ModeEdit = "editmode";
        public const string ModeStandard = "standard";
    }
}
