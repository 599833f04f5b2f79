namespace com.mivenia.drariNix.core
{
    /// <summary>
    /// Pairs a search term with the number of images containing it.
    /// </summary>
    public class BegriffMitVorkommen
    {
        private int anzahl;
        private string text;

        public int AnzahlBilder { get; set; }
        public string Begriff { get; set; }
    }
}
