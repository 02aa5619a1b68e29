/*
 * Static helpers that turn numbers, times and enum values into display text. Number formatting
 * drops fractions that round to zero. The enum helpers read DescriptionAttribute and marker
 * attributes through reflection, and GetUnitString and GetThresholdString use them to label a
 * channel type's value with mV, G or Dps. The regex helpers split text at key-and-colon markers,
 * and the time helpers add milliseconds to the Unix epoch.
 */
using VelleRel.TrignoAttribute;
using VelleRel.TrignoTrigger;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;


namespace VelleRel.Util
{
    public static class StringUtils
    {
        private static string[] keys = new string[] {      
            "ACC",
            "GYRO"
        };

        /// <summary>
        /// Drops the decimals when they round to ".00", leaving the value rounded to a whole number,
        /// so 2.999 prints as "3".
        /// </summary>
        public static string DoFormat2Dig(double myNumber)
        {
            // Uses the current culture's decimal separator; only the last two digits are checked,
            // so 5.1 stays "5.10".
            var s = string.Format("{0:0.00}", myNumber);

            if (s.EndsWith("00"))
            {
                return ((int)Math.Round(myNumber)).ToString();
            }
            return s;
        }

        /// <summary>
        /// Works like DoFormat2Dig with four places: 5.1 gives "5.1000", while 2.00004 formats as
        /// "2.0000" and so returns "2".
        /// </summary>
        public static string DoFormat4Dig(double myNumber)
        {
            var s = string.Format("{0:0.0000}", myNumber);

            if (s.EndsWith("0000"))
            {
                return ((int)Math.Round(myNumber)).ToString();
            }
            return s;
        }

        public static bool SubStringExistInList(this string str, List<string> list)
        {
            // True when any entry occurs anywhere in str, ignoring case, e.g. "accX" matches the
            // entry "ACC"; an empty list gives false.
            return list.Any(t => str.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        static string FindKey(string key, string source)
        {
            // key is placed into the pattern as it is, so it may be an alternation such as
            // "ACC|GYRO"; the match is case-sensitive and returns the matched key without its
            // colon.
            return Regex.Match(source, "(?<key>" + key + "):").Groups[1].Value;
        }

        /// <summary>
        /// Each value runs from just after its key's colon to the next key match or to the end,
        /// e.g. "ACC:1,2GYRO:3" gives ACC=1,2 and GYRO=3. Keys match regardless of case, but a key
        /// text that occurs twice makes Dictionary.Add throw. The pairs are only written to the
        /// console.
        /// </summary>
        static void FindKeys(IEnumerable<string> keywords, string source)
        {
            Dictionary<string, string> results = new Dictionary<string, string>();

            string keys = string.Join("|",keywords.ToArray());
            var matches = Regex.Matches(source, "(?<key>" + keys + "):", RegexOptions.IgnoreCase);
            foreach (Match match in matches)
            {
                string key = match.Groups["key"].ToString();
                int startValueIndex = match.Index + match.Length;
                Match nextMatch = match.NextMatch();
                int endValueIndex = nextMatch.Success ? nextMatch.Index : source.Length;
                results.Add(key, source.Substring(startValueIndex, endValueIndex - startValueIndex));
            }
            
            foreach (KeyValuePair<string, string> result in results)
            {
                Console.WriteLine("Key={0}, Value={1}", result.Key, result.Value);
            }
        }

        /// <summary>
        /// Adds the milliseconds to the Unix epoch in UTC and then subtracts ts, so a positive ts
        /// gives an earlier time; the result keeps DateTimeKind.Utc.
        /// </summary>
        public static DateTime FromUnixTime(long unixTimeMillis, TimeSpan ts)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddMilliseconds(unixTimeMillis).Subtract(ts);
        }

        /// <summary>
        /// Same conversion with no offset, and the result is DateTimeKind.Unspecified.
        /// </summary>
        public static DateTime FromUndefinedTime(long unixTimeMillis)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
            return epoch.AddMilliseconds(unixTimeMillis);
        }

        /// <summary>
        /// Looks up the declared field named by value.ToString(), so it expects a value that names
        /// a single member; returns the Description text, or the plain name when there is none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var enumType = value.GetType();
            var field = enumType.GetField(value.ToString());
            var attributes = field.GetCustomAttributes(false);
            var displayAttribute = attributes.Where(a => a is DescriptionAttribute).FirstOrDefault() as DescriptionAttribute;
            return displayAttribute == null ? value.ToString() : displayAttribute.Description;
        }

        /// <summary>
        /// Same lookup for a boxed enum, throwing ArgumentException for other types; only the first
        /// DescriptionAttribute is used.
        /// </summary>
        public static string GetDescription<T>(this object enumerationValue)
            where T : struct
        {
            Type type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
            }

            //Tries to find a DescriptionAttribute for a potential friendly name
            //for the enum
            var memberInfo = type.GetMember(enumerationValue.ToString());
            if (memberInfo != null && memberInfo.Length > 0)
            {
                var attrs = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    //Pull out the description value
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }
            //If we have no description attribute, just return the ToString of the enum
            return enumerationValue.ToString();
        }

        /// <summary>
        /// Reverse lookup by exact, case-sensitive description: it returns default(T), the zero
        /// value, when nothing matches, and SingleOrDefault throws when two members share the
        /// description.
        /// </summary>
        public static T GetEnumValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum) { throw new ArgumentException(); }
            FieldInfo[] fields = type.GetFields();
            var field = fields
                            .SelectMany(f => f.GetCustomAttributes(typeof(DescriptionAttribute), false), (f, a) => new { Field = f, Att = a })
                            .Where(a => ((DescriptionAttribute)a.Att).Description == description).SingleOrDefault();
            return field == null ? default(T) : (T)field.Field.GetRawConstantValue();
        }

        /// <summary>
        /// Collects each DescriptionAttribute of each member in the order Enum.GetNames returns;
        /// members without one add nothing, so the result can be shorter than the member list.
        /// </summary>
        public static IEnumerable<string> GetDescriptions(Type type)
        {
            List<String> descriptions = new List<string>();
            var names = Enum.GetNames(type);
            foreach (var name in names)
            {
                var field = type.GetField(name);
                var fds = field.GetCustomAttributes(typeof(DescriptionAttribute), true);
                foreach (DescriptionAttribute fd in fds)
                {
                    descriptions.Add(fd.Description);
                }
            }
            return descriptions;
        }
        /// <summary>
        /// Lazily yields the enum members marked with TAttribute; the Static and Public flags limit
        /// the search to the enum's constants.
        /// </summary>
        public static IEnumerable<TEnum> FilterEnumWithAttributeOf<TEnum, TAttribute>()
            where TEnum : struct
            where TAttribute : class
        {
            foreach (var fieldInfo in typeof(TEnum).GetFields(System.Reflection.BindingFlags.Static |
                                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetField))
            {
                if (fieldInfo.GetCustomAttributes(typeof(TAttribute), false).Length != 0)
                {
                    yield return (TEnum)fieldInfo.GetValue(null);
                }
            }
        }

        /// <summary>
        /// Throws ArgumentException for values that are not enums; returns true when the named
        /// member carries TAttribute.
        /// </summary>
        public static bool IsEnumContainAttribute<TAttribute>(this object /* Enum */ enumerationValue)
            where TAttribute : class
        {
            Type type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
            }

            var memberInfo = type.GetMember(enumerationValue.ToString());
            if (memberInfo != null && memberInfo.Length > 0)
            {
                var attrs = memberInfo[0].GetCustomAttributes(typeof(TAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Yields the descriptions of members marked with TAttribute; a marked member without a
        /// DescriptionAttribute is skipped.
        /// </summary>
        public static IEnumerable<string> FilterStringEnumWithAttributeOf<TEnum, TAttribute>()
            where TEnum : struct
            where TAttribute : class
        {
            foreach (var fieldInfo in typeof(TEnum).GetFields(System.Reflection.BindingFlags.Static |
                                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetField))
            {
                if (fieldInfo.GetCustomAttributes(typeof(TAttribute), false).Length != 0)
                {

                    var attrs = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

                    if (attrs != null && attrs.Length > 0)
                    {
                        //Pull out the description value
                        yield return ((DescriptionAttribute)attrs[0]).Description;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the marker attributes in the order Rms, Acc, Gyro, so a member that carries
        /// several of them gets the first unit.
        /// </summary>
        public static string GetUnitString(TransformChannelTypes? type)
        {
            if (type.HasValue)
            {
                // The nullable is boxed for the call; when it has a value it boxes as the enum
                // itself, so GetType sees the enum type.
                if (type.IsEnumContainAttribute<RmsAttribute>())
                {
                    return "mV";
                }
                else if (type.IsEnumContainAttribute<AccAttribute>())
                {
                    return "G";
                }
                else if (type.IsEnumContainAttribute<GyroAttribute>())
                {
                    return "Dps";
                }
                else
                {
                    return "N/A";
                }
            }
            else
            {
                return "N/A";
            }
        }

        /// <summary>
        /// Returns the formatted value followed directly by its unit, with no space; when no marker
        /// matches, the unit stays empty and only the number is returned.
        /// </summary>
        public static string GetThresholdString(TransformChannelTypes? type, float data)
        {
            string unit = string.Empty;
            string number = string.Empty;
            if (type.HasValue)
            {
                if (type.IsEnumContainAttribute<RmsAttribute>())
                {
                    unit = "mV";
                }
                else if (type.IsEnumContainAttribute<AccAttribute>())
                {
                    unit = "G";
                }
                else if (type.IsEnumContainAttribute<GyroAttribute>())
                {
                    unit = "Dps";
                }
                // Only the RMS member is scaled to millivolts, e.g. 0.5 becomes "500mV"; other
                // Rms-marked members get the unit without scaling.
                if (type == TransformChannelTypes.RMS)
                {
                    number = DoFormat2Dig(data * 1000);
                }
                else
                {
                    number = DoFormat2Dig(data);
                }
                return number + unit;
            }
            else
            {
                return "N/A";
            }
        }
    }
}
