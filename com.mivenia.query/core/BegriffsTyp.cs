/*
 * Enumerates four term kinds: Schlagwort, Kategorie, Ort and Person.
 */
namespace com.mivenia.query.core
{
    public enum BegriffsTyp
    {
        Schlagwort,
        Kategorie,
        Ort,
        Person
    }
}
