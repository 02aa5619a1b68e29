/*
 * Checks the VelleRel.Util helpers against fixed inputs and hand-worked results: enum descriptions
 * and attribute filters, unit and threshold strings, list downsampling, size strings and Unix-time
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelleRel.TrignoAttribute;
using VelleRel.TrignoTrigger;
using VelleRel.Util;
using Xunit;

namespace Program.Tests
{
    public class VelleRelUtilTests
    {
        [Fact]
        public void EnumDescriptionsAndAttributes()
        {
            Assert.Equal("EMG RMS", TransformChannelTypes.RMS.GetDescription());
            Assert.Equal("Threshold", ((object)TrignoTriggerType.Overthreshold).GetDescription<TrignoTriggerType>());
            Assert.Equal(TransformChannelTypes.ACC_Y, StringUtils.GetEnumValueFromDescription<TransformChannelTypes>("Acc-Y"));
            // A description that matches nothing gives the enum's default rather than throwing.
            Assert.Equal(default(TransformChannelTypes), StringUtils.GetEnumValueFromDescription<TransformChannelTypes>("none"));
            Assert.Contains("Impact Threshold", StringUtils.GetDescriptions(typeof(TrignoTriggerType)));

            // Only the members carrying the attribute are returned, in declaration order.
            Assert.Equal(new[] { TransformChannelTypes.ACC_X, TransformChannelTypes.ACC_Y, TransformChannelTypes.ACC_Z },
                StringUtils.FilterEnumWithAttributeOf<TransformChannelTypes, AccAttribute>());
            Assert.Equal(new[] { "Gyro-X", "Gyro-Y", "Gyro-Z" }, StringUtils.FilterStringEnumWithAttributeOf<TransformChannelTypes, GyroAttribute>());
            Assert.True(TransformChannelTypes.RMS_2.IsEnumContainAttribute<QuattroAttribute>());
            Assert.False(TransformChannelTypes.RMS.IsEnumContainAttribute<QuattroAttribute>());
        }

        [Fact]
        public void UnitAndThresholdStrings()
        {
            Assert.Equal("mV", StringUtils.GetUnitString(TransformChannelTypes.RMS));
            Assert.Equal("G", StringUtils.GetUnitString(TransformChannelTypes.ACC_Z));
            Assert.Equal("Dps", StringUtils.GetUnitString(TransformChannelTypes.Gyro_X));
            // Plain EMG has no unit, unlike its RMS form.
            Assert.Equal("N/A", StringUtils.GetUnitString(TransformChannelTypes.EMG));
            Assert.Equal("N/A", StringUtils.GetUnitString(null));

            // RMS thresholds are shown in mV; whole numbers lose their decimals.
            Assert.Equal("2.50mV", StringUtils.GetThresholdString(TransformChannelTypes.RMS, 0.0025f));
            // Whole numbers are shown without decimals, and 2.999 rounds to 3 first.
            Assert.Equal("3G", StringUtils.GetThresholdString(TransformChannelTypes.ACC_X, 3f));
            Assert.Equal("3G", StringUtils.GetThresholdString(TransformChannelTypes.ACC_X, 2.999f));
            // Types without a unit get the bare number.
            Assert.Equal("1.25", StringUtils.GetThresholdString(TransformChannelTypes.Mag_X, 1.25f));
            Assert.Equal("N/A", StringUtils.GetThresholdString(null, 1f));
            // Rounds to four decimals: 0.12345 gives 0.1235.
            Assert.Equal("0.1235", StringUtils.DoFormat4Dig(0.12345));

            // Matching ignores case, and an empty list matches nothing.
            Assert.True("EMG RMS Raw".SubStringExistInList(new List<string> { "x", "rms" }));
            Assert.False("EMG RMS Raw".SubStringExistInList(new List<string>()));
        }

        [Fact]
        public void DownSamplingHelpers()
        {
            List<int> eleven = Enumerable.Range(0, 11).ToList();
            // Three points from 11 take both ends and the middle, a step of 5.
            Assert.Equal(new[] { 0, 5, 10 }, FileUtils.DownSampleRange(eleven, 3));

            List<int> twentyFive = Enumerable.Range(0, 25).ToList();
            // Cutting 25 items to at most 10 takes every third, giving 9 items from 0 to 24.
            Assert.Equal(Enumerable.Range(0, 9).Select(i => 3 * i), twentyFive.DownSampleList(10));
            // A list already within the size comes back as the same instance.
            Assert.Same(eleven, eleven.DownSampleList(11));

            List<int> ten = Enumerable.Range(0, 10).ToList();
            // The fixed-size form returns exactly four items, starting at 0.
            Assert.Equal(new[] { 0, 2, 5, 8 }, ten.DownSampleListFixedSize(4));
            Assert.Same(ten, ten.DownSampleListFixedSize(10));
        }

        [Fact]
        public void SizeStringsAndUnixTimes()
        {
            // 1536 bytes is 1.5 KB; counts below 1024 stay in B.
            Assert.Equal("1.5 KB", FileUtils.FileSizeString(1536));
            Assert.Equal("512 B", FileUtils.FileSizeString(512));
            // SystemStorage shows a whole number of GB with no fraction: 1536 gives 1.
            Assert.Equal("1 GB Available", FileUtils.SystemStorage(1536));

            // 86400000 ms is one day after the epoch. The one-hour offset is taken away, giving
            // 23:00 on the first day, marked UTC.
            DateTime utc = StringUtils.FromUnixTime(86400000, TimeSpan.FromHours(1));
            Assert.Equal(new DateTime(1970, 1, 1, 23, 0, 0), utc);
            Assert.Equal(DateTimeKind.Utc, utc.Kind);
            // Without an offset the same count lands on midnight of the second day, with Kind left
            // Unspecified.
            DateTime undefined = StringUtils.FromUndefinedTime(86400000);
            Assert.Equal(new DateTime(1970, 1, 2), undefined);
            Assert.Equal(DateTimeKind.Unspecified, undefined.Kind);
        }
    }
}
