// The strings and images of the database check, read from Resources.resx.
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace com.mivenia.administration.dbcheck.Properties
{
    internal class Resources
    {
        private static ResourceManager s_resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return s_resourceManager ??
                       (s_resourceManager = new ResourceManager("com.mivenia.administration.dbcheck.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string Beim_Verschieben_ist_ein_Fehler_aufgetreten_
        {
            get { return ResourceManager.GetString("Beim_Verschieben_ist_ein_Fehler_aufgetreten_", Culture); }
        }

        internal static string Beschreibung
        {
            get { return ResourceManager.GetString("Beschreibung", Culture); }
        }

        internal static string Bilddatum
        {
            get { return ResourceManager.GetString("Bilddatum", Culture); }
        }

        internal static string Bildverzeichnisse_können_nur_dann_optimiert_werden__wenn_mehr_als_ein_Verzeichnis_definiert_wurde
        {
            get { return ResourceManager.GetString("Bildverzeichnisse_können_nur_dann_optimiert_werden__wenn_mehr_als_ein_Verzeichnis_definiert_wurde", Culture); }
        }

        internal static string Bitte_wählen_Sie_das_Verzeichnis_in_das_die_Dateien_verschoben_werden_sollen_
        {
            get { return ResourceManager.GetString("Bitte_wählen_Sie_das_Verzeichnis_in_das_die_Dateien_verschoben_werden_sollen_", Culture); }
        }

        internal static string Bitte_wählen_Sie_das_Zielverzeichnis
        {
            get { return ResourceManager.GetString("Bitte_wählen_Sie_das_Zielverzeichnis", Culture); }
        }

        internal static string Bitte_wählen_Sie_ein_Verzeichnis__in_das_die_Dateien_verschoben_werden_sollen
        {
            get { return ResourceManager.GetString("Bitte_wählen_Sie_ein_Verzeichnis__in_das_die_Dateien_verschoben_werden_sollen", Culture); }
        }

        internal static string Bitte_wählen_Sie_ein_anderes_Zielverzeichnis_oder_entfernen_Sie_die_Markierungen_und_versuchen_es_erneut_
        {
            get { return ResourceManager.GetString("Bitte_wählen_Sie_ein_anderes_Zielverzeichnis_oder_entfernen_Sie_die_Markierungen_und_versuchen_es_erneut_", Culture); }
        }

        internal static string Bitte_wählen_Sie_ein_neues_Bildverzeichnis_zur_Ablage_der_Bilder
        {
            get { return ResourceManager.GetString("Bitte_wählen_Sie_ein_neues_Bildverzeichnis_zur_Ablage_der_Bilder", Culture); }
        }

        internal static Bitmap Delete
        {
            get { return (Bitmap)ResourceManager.GetObject("Delete", Culture); }
        }

        internal static string Die_dort_abgelegten_Bilder_werden_dann_auf_die_übrigen_Bildverzeichnisse_aufgeteilt
        {
            get { return ResourceManager.GetString("Die_dort_abgelegten_Bilder_werden_dann_auf_die_übrigen_Bildverzeichnisse_aufgeteilt", Culture); }
        }

        internal static string DlgMain_BtnChooseFolderClick_Bitte_wählen_Sie_das_Verzeichnis__in_das_die_Dateien_kopiert_werden_sollen_
        {
            get { return ResourceManager.GetString("DlgMain_BtnChooseFolderClick_Bitte_wählen_Sie_das_Verzeichnis__in_das_die_Dateien_kopiert_werden_sollen_", Culture); }
        }

        internal static string DlgMain_BtnCopyMarkedClick_Es_sind_aktuell_keine_Objekte_zum_Kopieren_markiert
        {
            get { return ResourceManager.GetString("DlgMain_BtnCopyMarkedClick_Es_sind_aktuell_keine_Objekte_zum_Kopieren_markiert", Culture); }
        }

        internal static string DlgMain_BtnCopyMarkedClick_Objekte_Kopieren
        {
            get { return ResourceManager.GetString("DlgMain_BtnCopyMarkedClick_Objekte_Kopieren", Culture); }
        }

        internal static string DlgMain_BtnDeletePathClick_Bildverzeichnis_entfernen
        {
            get { return ResourceManager.GetString("DlgMain_BtnDeletePathClick_Bildverzeichnis_entfernen", Culture); }
        }

        internal static string DlgMain_BtnDeleteSelectedFalschesVerzeichnisClick_Löschen_von_Objekten_im_falschen_Verzeichnis
        {
            get { return ResourceManager.GetString("DlgMain_BtnDeleteSelectedFalschesVerzeichnisClick_Löschen_von_Objekten_im_falschen_Verzeichnis", Culture); }
        }

        internal static string DlgMain_BtnDeleteSelectedUeberfluessigeClick_Beim_Löschen_ist_ein_Fehler_aufgetreten_
        {
            get { return ResourceManager.GetString("DlgMain_BtnDeleteSelectedUeberfluessigeClick_Beim_Löschen_ist_ein_Fehler_aufgetreten_", Culture); }
        }

        internal static string DlgMain_BtnDeleteSelectedUeberfluessigeClick_Überflüssige_Dateien_löschen
        {
            get { return ResourceManager.GetString("DlgMain_BtnDeleteSelectedUeberfluessigeClick_Überflüssige_Dateien_löschen", Culture); }
        }

        internal static string DlgMain_BtnMoveMarkedClick_Es_sind_aktuell_keine_Objekte_zum_Verschieben_markiert
        {
            get { return ResourceManager.GetString("DlgMain_BtnMoveMarkedClick_Es_sind_aktuell_keine_Objekte_zum_Verschieben_markiert", Culture); }
        }

        internal static string DlgMain_BtnMoveSelectedUeberfluessigeClick_Verschieben_überflüssiger_Dateien
        {
            get { return ResourceManager.GetString("DlgMain_BtnMoveSelectedUeberfluessigeClick_Verschieben_überflüssiger_Dateien", Culture); }
        }

        internal static string DlgMain_BtnOptimierenClick_Optimierung_der_Bildverzeichnisse
        {
            get { return ResourceManager.GetString("DlgMain_BtnOptimierenClick_Optimierung_der_Bildverzeichnisse", Culture); }
        }

        internal static string DlgMain_ShowSelectedImageDescription_Dateigröße__
        {
            get { return ResourceManager.GetString("DlgMain_ShowSelectedImageDescription_Dateigröße__", Culture); }
        }

        internal static string DlgMain_ShowSelectedImageDescription_Erstellungsdatum__
        {
            get { return ResourceManager.GetString("DlgMain_ShowSelectedImageDescription_Erstellungsdatum__", Culture); }
        }

        internal static string DlgMain_ShowSelectedImageDescription_letzte_Änderung__
        {
            get { return ResourceManager.GetString("DlgMain_ShowSelectedImageDescription_letzte_Änderung__", Culture); }
        }

        internal static string DlgMain_ShowSelectedImageDescription_letzter_Zugriff__
        {
            get { return ResourceManager.GetString("DlgMain_ShowSelectedImageDescription_letzter_Zugriff__", Culture); }
        }

        internal static string DlgMain_ThreadCheckRunWorkerCompleted_Die_Prüfung_der_Bildverzeichnisse_erfolgte_mit_Fehlern_
        {
            get { return ResourceManager.GetString("DlgMain_ThreadCheckRunWorkerCompleted_Die_Prüfung_der_Bildverzeichnisse_erfolgte_mit_Fehlern_", Culture); }
        }

        internal static string DlgMain_ThreadCheckRunWorkerCompleted_Die_Prüfung_der_Bildverzeichnisse_erfolgte_mit_Warnungen_
        {
            get { return ResourceManager.GetString("DlgMain_ThreadCheckRunWorkerCompleted_Die_Prüfung_der_Bildverzeichnisse_erfolgte_mit_Warnungen_", Culture); }
        }

        internal static string DlgMain_ThreadCheckRunWorkerCompleted_Die_Prüfung_der_Bildverzeichnisse_erfolgte_ohne_Fehler_und_ohne_Warnungen_
        {
            get { return ResourceManager.GetString("DlgMain_ThreadCheckRunWorkerCompleted_Die_Prüfung_der_Bildverzeichnisse_erfolgte_ohne_Fehler_und_ohne_Warnungen_", Culture); }
        }

        internal static string DlgMain_ThreadCheckRunWorkerCompleted_Diese_können_manuell_korrigiert_werden_
        {
            get { return ResourceManager.GetString("DlgMain_ThreadCheckRunWorkerCompleted_Diese_können_manuell_korrigiert_werden_", Culture); }
        }

        internal static string DlgMain_ThreadCheckRunWorkerCompleted_Eventuell_können_diese_manuell_korrigiert_werden_
        {
            get { return ResourceManager.GetString("DlgMain_ThreadCheckRunWorkerCompleted_Eventuell_können_diese_manuell_korrigiert_werden_", Culture); }
        }

        internal static string DlgMain_ThreadCheckRunWorkerCompleted_Nutzen_Sie_dazu_bitte_den_Reiter_Ergebnis_
        {
            get { return ResourceManager.GetString("DlgMain_ThreadCheckRunWorkerCompleted_Nutzen_Sie_dazu_bitte_den_Reiter_Ergebnis_", Culture); }
        }

        internal static string DlgMain_ThreadCheckRunWorkerCompleted_Prüfung_abgeschlossen
        {
            get { return ResourceManager.GetString("DlgMain_ThreadCheckRunWorkerCompleted_Prüfung_abgeschlossen", Culture); }
        }

        internal static string DlgMain_ThreadMoveDoWork_Objekte_kopieren
        {
            get { return ResourceManager.GetString("DlgMain_ThreadMoveDoWork_Objekte_kopieren", Culture); }
        }

        internal static string DlgMain_ThreadMoveDoWork__MB_zur_Verfügung_
        {
            get { return ResourceManager.GetString("DlgMain_ThreadMoveDoWork__MB_zur_Verfügung_", Culture); }
        }

        internal static string Einfügedatum
        {
            get { return ResourceManager.GetString("Einfügedatum", Culture); }
        }

        internal static string Ermittle_Datenvolumen
        {
            get { return ResourceManager.GetString("Ermittle_Datenvolumen", Culture); }
        }

        internal static string Es_konnten_nicht_alle_Objekte_verschoben_werden__da_sie_im_Zielordner_bereits_existieren_
        {
            get { return ResourceManager.GetString("Es_konnten_nicht_alle_Objekte_verschoben_werden__da_sie_im_Zielordner_bereits_existieren_", Culture); }
        }

        internal static string Es_stehen_dort_aber_nur_
        {
            get { return ResourceManager.GetString("Es_stehen_dort_aber_nur_", Culture); }
        }

        internal static string Fehlende_Bilder_aus_der_Datenbank_entfernen
        {
            get { return ResourceManager.GetString("Fehlende_Bilder_aus_der_Datenbank_entfernen", Culture); }
        }

        internal static string Fuer_Die_Datei
        {
            get { return ResourceManager.GetString("Fuer_Die_Datei", Culture); }
        }

        internal static string Kategorien
        {
            get { return ResourceManager.GetString("Kategorien", Culture); }
        }

        internal static string Kopiere_Daten
        {
            get { return ResourceManager.GetString("Kopiere_Daten", Culture); }
        }

        internal static string MB_auf_dem_Ziel_Laufwerk_benötigt_
        {
            get { return ResourceManager.GetString("MB_auf_dem_Ziel_Laufwerk_benötigt_", Culture); }
        }

        internal static string Objekte_verschieben
        {
            get { return ResourceManager.GetString("Objekte_verschieben", Culture); }
        }

        internal static string Orte
        {
            get { return ResourceManager.GetString("Orte", Culture); }
        }

        internal static string Personen
        {
            get { return ResourceManager.GetString("Personen", Culture); }
        }

        internal static string Schlagworte
        {
            get { return ResourceManager.GetString("Schlagworte", Culture); }
        }

        internal static string Ueberfluessige_Dateien_verschieben
        {
            get { return ResourceManager.GetString("Ueberfluessige_Dateien_verschieben", Culture); }
        }

        internal static string Verschiebe_Daten
        {
            get { return ResourceManager.GetString("Verschiebe_Daten", Culture); }
        }

        internal static string Verschieben_von_Objekten_im_falschen_Verzeichnis
        {
            get { return ResourceManager.GetString("Verschieben_von_Objekten_im_falschen_Verzeichnis", Culture); }
        }

        internal static string Zielverzeichnis_ermitteln
        {
            get { return ResourceManager.GetString("Zielverzeichnis_ermitteln", Culture); }
        }

        internal static string Zum_Kopieren_der_markierten_Objekte_werden_
        {
            get { return ResourceManager.GetString("Zum_Kopieren_der_markierten_Objekte_werden_", Culture); }
        }

        internal static string Zum_Verschieben_der_markierten_Objekte_werden_
        {
            get { return ResourceManager.GetString("Zum_Verschieben_der_markierten_Objekte_werden_", Culture); }
        }

        internal static string konnte_kein_korrektes_Zielverzeichnis_ermittelt_werden
        {
            get { return ResourceManager.GetString("konnte_kein_korrektes_Zielverzeichnis_ermittelt_werden", Culture); }
        }

        internal static Bitmap openHS
        {
            get { return (Bitmap)ResourceManager.GetObject("openHS", Culture); }
        }
    }
}
