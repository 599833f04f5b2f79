/*
 * Checks two helpers of the shared framework library while logging is silenced: parsing dates from
 * text, which tells partial and impossible dates apart, and an e-mail check that accepts or
 * refuses an address by its top-level domain.
 */
using System;
using com.mivenia.framework.common;
using com.mivenia.framework.common.logging;
using Xunit;
using Assert = Xunit.Assert;

namespace com.mivenia.tests
{
    /// <summary>
    /// The framework library's dates and texts, as in the README's example.
    /// </summary>
    public class FrameworkTests
    {
        [Fact]
        public void DatesAreTakenFromTextOnlyWhenTheyExist()
        {
            // The expected parse failures would otherwise be written to the log; disposing the
            // context brings logging back.
            using (NoLogContext.Silence())
            {
                DateInformation teilDatum;
                // Month/year text counts as a partial date and is stored year first: 3/2004 gives
                // 2004#3.
                Assert.True(DateInformation.TryParse("3/2004", out teilDatum));
                Assert.Equal("2004#3", teilDatum.AsInformation);
                // The 31st of February does not exist, so the parse fails.
                Assert.False(DateInformation.TryParse("31.2.2004", out teilDatum));

                Assert.Equal(new DateTime(2004, 3, 15, 10, 20, 30), StringTools.UmwandelnZuDatum("2004:03:15 10:20:30"));
                // Both an impossible day and a non-digit in the hour give null rather than an
                // exception.
                Assert.Null(StringTools.UmwandelnZuDatum("2004:02:31 10:20:30"));
                Assert.Null(StringTools.UmwandelnZuDatum("2004:03:15 1x:20:30"));
            }
        }

        [Fact]
        public void AnEmailAddressIsCheckedByItsTopLevelDomain()
        {
            using (NoLogContext.Silence())
            {
                Assert.True(StringTools.CheckEmailAddress("anna@mail.example.de"));
                Assert.True(StringTools.CheckEmailAddress("anna@x.de"));
                Assert.False(StringTools.CheckEmailAddress("anna@example.museum"));
            }
        }
    }
}
