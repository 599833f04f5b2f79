/*
 * Plain mutable data holder pairing a string term with an integer count.
 */
namespace com.mivenia.drariNix.core
{
    public class BegriffMitVorkommen
    {
        public int AnzahlBilder { get; set; }
        public string Begriff { get; set; }
    }
}
