/*
 * Exercises the service utilities against fixed inputs, most of them supplied by one stub that
 * serves as the counter, date source, filter and licence source at once. The licence tests feed
 * that stub into both factories. The trial test also wraps a computed start date in a
 * DummyTrialStart. The remaining tests each build one helper directly and check its output: the
 * ciphers round-trip, the job runner signals, the scan schedule fires, the slicer groups runs, MAC
 * text is converted, the relations cache is reloaded and monitor serials are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Ralvorix.Service.Domain;
using Ralvorix.Service.Utilities.Caching;
using Ralvorix.Service.Utilities.Counters;
using Ralvorix.Service.Utilities.DateSources;
using Ralvorix.Service.Utilities.ELinq;
using Ralvorix.Service.Utilities.Encryption;
using Ralvorix.Service.Utilities.Filters;
using Ralvorix.Service.Utilities.Jobs;
using Ralvorix.Service.Utilities.License;
using Ralvorix.Service.Utilities.License.LicenseFactories;
using Ralvorix.Service.Utilities.License.TrialStart;
using Ralvorix.Service.Utilities.MacAddresses;
using Ralvorix.Service.Utilities.SerialNumbers;
using Xunit;

namespace Tests.Service
{
    public class UtilitiesTests
    {
        /// <summary>
        /// Fixed inputs shared by the licence tests: one asset counted, a fixed "today" of
        /// 2026-06-15, a filter that never matches, and a licence source whose read always ends in
        /// an exception.
        /// </summary>
        class Fixed : ICounter, IDateSource, IFilter<string>, ILicenseInformationSource
        {
            public int Count() => 1;
            public DateTime GetDate() => new DateTime(2026, 6, 15);
            public bool IsMatch(string obj) => false;
            // Reads a licence key the way the product does: the key cipher refuses every key.
            public LicenseInformation GetLicenseInformation(LicenseStatus? trialStatus = null)
            {
                // Constructing the encoded key is expected to throw, so this line is where the
                // read fails; the throw below only runs if the constructor returns.
                new EncodedLicenseInformation("AAAAAAAA1234\t_UL_me@example.org\tMe\t1\t100");
                throw new InvalidOperationException("unreachable");
            }
        }

        // A key is refused, so the factory's own error path gives the unlicensed licence, which
        // counts no asset.
        [Fact]
        public void LicenceKeyIsRefusedAndUnlicensedApplies()
        {
            var f = new Fixed();
            // The one Fixed instance fills all five parameters of the factory, so count, date,
            // filter and licence source agree with each other.
            var license = new RalvorixLicenseFactory(f, f, f, f, f).Build();

            Assert.Equal(LicenseType.Unlicensed, license.type);
            // Fixed.Count returns 1, so even a single asset puts the unlicensed licence over its
            // limit.
            Assert.True(license.IsOverAssetLimit());
        }

        // The trial runs from its start to start plus its length, both ends included.
        [Theory]
        [InlineData(-14, LicenseStatus.ValidKey)]
        [InlineData(-15, LicenseStatus.ExpiredKey)]
        [InlineData(1, LicenseStatus.ExpiredKey)]
        [InlineData(null, LicenseStatus.ExpiredKey)]
        public void TrialLicenceStatus(int? startOffsetDays, LicenseStatus expected)
        {
            var f = new Fixed();
            // A null offset leaves the trial without a start date; otherwise the start is counted
            // from Fixed's date, so -14 gives 2026-06-01.
            DateTime? start = startOffsetDays.HasValue ? f.GetDate().AddDays(startOffsetDays.Value) : (DateTime?)null;

            // With a 14-day length, a start of 2026-06-01 ends on 2026-06-15, today, and is still
            // valid. A start of 2026-05-31 ended on 2026-06-14 and has expired. A start one day
            // ahead, or no start at all, also reads as expired.
            Assert.Equal(expected, new TrialLicenseFactory(new DummyTrialStart(start), f, 14, f, f).Build().Status);
        }

        [Fact]
        public void AesAndRsaRoundTrip()
        {
            // The key is the 32 bytes 1 to 32. The same 7 is given to the constructor and to
            // DecodePassword, so both sides of the round trip use one setting.
            var aes = new AesEncryption(Enumerable.Range(1, 32).Select(i => (byte)i).ToArray(), 7);
            // The "ä" makes the round trip carry a non-ASCII character as well as plain text.
            Assert.Equal("pässword 1", aes.DecodePassword(aes.EncodePassword("pässword 1"), 7));

            // ToXmlString(true) exports the private parameters too, which the instance needs to
            // decrypt what it encrypted.
            using (var rsa = new RsaEncryption(new RSACryptoServiceProvider(1024).ToXmlString(true)))
                Assert.Equal("secret", rsa.Decrypt(rsa.Encrypt("secret")));
        }

        [Fact]
        public void JobRunnerRunsJobs()
        {
            var once = new ManualResetEventSlim();
            // Two signals are needed, so the repeated job must run at least twice: once at startup
            // and once more after its 50 ms interval.
            var repeated = new CountdownEvent(2);
            // The runner is disposed at the end of the block, after both waits, so it keeps
            // running while the events are awaited.
            using (var runner = new JobRunner(new List<IJobDefinition>
            {
                new GenericJob("once", () => once.Set()),
                new GenericJob("repeated", () => { if (repeated.CurrentCount > 0) repeated.Signal(); }, TimeSpan.FromMilliseconds(50)) { TriggerOnStartup = true }
            }))
            {
                runner.Start();
                // Five seconds is the limit for each job to have run at least once; a false Wait
                // fails the test rather than hanging it.
                Assert.True(once.Wait(5000));
                Assert.True(repeated.Wait(5000));
            }
        }

        // Each scan schedule day fires once its time has passed (Day7 is Sunday).
        [Fact]
        public void ScanScheduleFiresOnEveryDay()
        {
            var schedule = new ScanSchedule { Day1 = true, Day2 = true, Day3 = true, Day4 = true, Day5 = true, Day6 = true, Day7 = true };

            // Yesterday at midnight is always in the past and, with all seven days enabled, falls
            // on an enabled weekday whatever today is.
            Assert.True(schedule.IsScheduledNow(DateTime.Now.Date.AddDays(-1)));
        }

        // SliceBy groups runs of equal keys.
        [Fact]
        public void ELinqSlices()
        {
            // Each slice is rendered as "key:count" so the expected output can be compared as
            // plain strings.
            var slices = new SliceByImplementation<int, int>(new[] { 1, 1, 2, 1 }, x => x).Select(g => g.Key + ":" + g.Count());
            // The last 1 forms its own slice because a 2 separates it from the first run; grouping
            // over the whole sequence would instead give "1:3".
            Assert.Equal(new[] { "1:2", "2:1", "1:1" }, slices);
        }

        [Theory]
        [InlineData("0-1a-2b-3c-4d-5e", "00:1A:2B:3C:4D:5E")]
        [InlineData("00:1A:2B", null)]
        public void MacAddressesAreNormalised(string input, string expected)
        {
            // In the first case the single digit "0" becomes "00", the hex letters are upper-cased
            // and the dashes become colons. An input of only three groups converts to null.
            Assert.Equal(expected, new MacAddressConverter().Convert(input));
        }

        /// <summary>
        /// A relations cache whose loaded rows come from an in-memory table that the test can
        /// change between updates.
        /// </summary>
        class Relations : CaseInsensitiveRelationsCache<int>
        {
            /// <summary>
            /// Column "First" holds the key compared without regard to case, and "Second" holds the
            /// related value.
            /// </summary>
            public DataTable Rows = new DataTable { Columns = { { "First", typeof(string) }, { "Second", typeof(int) } } };
            /// <summary>
            /// Returning a copy gives the cache a snapshot, so later edits to Rows only reach the
            /// cache through a reload.
            /// </summary>
            protected override DataTable LoadData(IDbConnection conn) => Rows.Copy();
        }

        // The relations cache groups keys regardless of case, keeping each key's values in row order,
        // reloads only for a new update stamp, and drops keys the new rows no longer hold.
        [Fact]
        public void RelationsCacheReloadsOnANewStampOnly()
        {
            var cache = new Relations();
            cache.Rows.Rows.Add("PC1", 1); cache.Rows.Rows.Add("pc1", 2); cache.Rows.Rows.Add("PC2", 3);
            // No connection is passed, because LoadData here reads the in-memory table; the first
            // stamp always loads and returns true.
            Assert.True(cache.Update(null, new DateTime(2026, 1, 1)));
            // "PC1" and "pc1" fall under the same key, and any casing such as "Pc1" finds it; the
            // values 1 and 2 keep their row order.
            Assert.Equal(new[] { 1, 2 }, cache.GetData("Pc1").Relations);

            cache.Rows.Clear(); cache.Rows.Rows.Add("PC2", 4);
            // The same stamp returns false and does not reload, so the cleared table is not seen
            // yet.
            Assert.False(cache.Update(null, new DateTime(2026, 1, 1)));
            // Both old keys, PC1 and PC2, are still cached after the refused update.
            Assert.Equal(2, cache.GetData().Count());
            Assert.True(cache.Update(null, new DateTime(2026, 1, 2)));
            // After the reload with a newer stamp, PC1 has no row left and is gone rather than
            // kept with stale values.
            Assert.Null(cache.GetData("PC1"));
            Assert.Equal(new[] { 4 }, cache.GetData("pc2").Relations);
        }

        [Theory]
        [InlineData("ABCDEFGH1234", "01AF", "ACR", "VX2452", "ACRABCDEFGH01AF1234")]
        [InlineData("ABCDEFGH1234", "0000", "ACR", "VX2452", "ABCDEFGH1234")]
        [InlineData("ABCDEFGH1234", "01AF", "XYZ", "VX2452", "ABCDEFGH1234")]
        public void MonitorSerialsAreFixed(string serial, string hex, string maker, string model, string expected)
        {
            // "ACRABCDEFGH01AF1234" is the maker "ACR", then the serial's first eight characters,
            // then the hex "01AF", then the serial's last four characters. A hex of "0000", or a
            // maker other than "ACR", leaves the serial unchanged.
            Assert.Equal(expected, MonitorSerialNumberFixes.FixSerial(serial, hex, maker, model));
        }
    }
}
