// Rules of the game's JSON layer (Prinelix.Serialization.Json): JObject parses and prints JSON text, JSerializer picks
// the serializer of a type, and every fault goes out as a JSerializerException, the one type the loaders catch.
using System;
using Prinelix.Serialization.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Round-trips values through JObject's text and checks that every parse, conversion and
    /// serializer fault surfaces as JSerializerException.
    /// </summary>
    public class JsonTests : GameTest
    {
        [Fact]
        public void NestedObjectsArraysNumbersAndEscapedStringsComeBackFromTheirText()
        {
            const string odd = "quote \" backslash \\ slash / line\nfeed\ttab \r \b \f \u0001 é ✓";
            var root = new JObject();
            root.AddField("name", odd);
            root.AddField("count", -42);
            // ulong.MaxValue lies beyond the long range, and a double cannot hold it exactly, so
            // reading it back equal shows that whole numbers keep all their digits.
            root.AddField("big", ulong.MaxValue);
            // Both the float 0.1 and the double 1/3 must read back bit-equal, so the text has to
            // carry enough digits for each type.
            root.AddField("ratio", 0.1f);
            root.AddField("exact", 1.0 / 3.0);
            root.AddField("on", true);
            root.AddField("none", (JObject)null);
            var list = new JObject();
            list.Add(new JObject(item => item.AddField("id", 1)));
            list.Add(new JObject(item => item.AddField("inner", new JObject(inner => inner.Add(new JObject((object)"x"))))));
            // An empty JObject in an array is printed so that it reads back as null
            // (Children[2].IsNull()).
            list.Add(new JObject());
            root.AddField("list", list);
            root.AddField("empty", new JObject(e => e.AddField("a", new JObject())));

            string text = root.ToString();
            // Valid JSON for any reader, not only for the game's own parser.
            Newtonsoft.Json.Linq.JToken.Parse(text);
            var back = new JObject(text);

            Assert.Equal(odd, back["name"].GetValue<string>());
            Assert.Equal(-42, back["count"].GetValue<int>());
            Assert.Equal(ulong.MaxValue, back["big"].GetValue<ulong>());
            Assert.Equal(0.1f, back["ratio"].GetValue<float>());
            Assert.Equal(1.0 / 3.0, back["exact"].GetValue<double>());
            Assert.True(back["on"].GetValue<bool>());
            Assert.True(back["none"].IsNull());
            Assert.Equal(JObject.EToken.ARRAY, back["list"].Type);
            Assert.Equal(3, back["list"].Children.Count);
            Assert.Equal(1, back["list"].Children[0]["id"].GetValue<int>());
            Assert.Equal("x", back["list"].Children[1]["inner"].Children[0].GetValue<string>());
            Assert.True(back["list"].Children[2].IsNull());
            // Printing the parsed copy gives exactly the first text, so the output is stable
            // across a round trip.
            Assert.Equal(text, back.ToString());
        }

        /// <summary>
        /// Each case breaks one rule: a missing colon, an unquoted key, a trailing comma, an
        /// unclosed or comma-less array, an unterminated string, a bad or short escape, a raw
        /// newline in a string, a leading zero, an incomplete number, a cut-off literal, two
        /// top-level values, or single quotes.
        /// </summary>
        [Theory]
        [InlineData("{")]
        [InlineData("{\"a\" 1}")]
        [InlineData("{a: 1}")]
        [InlineData("{\"a\": 1,}")]
        [InlineData("[1, 2")]
        [InlineData("[1 2]")]
        [InlineData("\"open")]
        [InlineData("\"bad \\x escape\"")]
        [InlineData("\"short \\u12\"")]
        [InlineData("\"raw\nline\"")]
        [InlineData("01")]
        [InlineData("1.")]
        [InlineData("-")]
        [InlineData("2e")]
        [InlineData("tru")]
        [InlineData("{} {}")]
        [InlineData("'single'")]
        public void MalformedTextThrowsASerializerException(string text)
        {
            var e = Assert.Throws<JSerializerException>(() => new JObject(text));
            Assert.StartsWith("JObject::Parse::", e.Message);
        }

        [Fact]
        public void AParseErrorNamesItsLineAndColumn()
        {
            // The fault is on the third line, "\t\"b\": ?". Counting from 1 with the tab as one
            // column, the ? is in column 7.
            var e = Assert.Throws<JSerializerException>(() => new JObject("{\n\t\"a\": 1,\n\t\"b\": ?\n}"));
            Assert.Contains("line 3, column 7", e.Message);
        }

        /// <summary>
        /// Quoted strings convert to float as well: "1,5" reads as 1.5 and "NaN" as NaN, and the
        /// exponent may be written in either case.
        /// </summary>
        [Theory]
        [InlineData("1e3", 1000f)]
        [InlineData("-2.5E-1", -0.25f)]
        [InlineData("\"1,5\"", 1.5f)]
        [InlineData("\"NaN\"", float.NaN)]
        [InlineData("7", 7f)]
        public void NumbersConvertToFloatInTheInvariantCulture(string text, float expected)
        {
            Assert.Equal(expected, new JObject(text).GetValue<float>());
        }

        [Theory]
        [InlineData("42", 42)]
        [InlineData("\"42\"", 42)]
        [InlineData("-7", -7)]
        public void WholeNumbersConvertToInt(string text, int expected)
        {
            Assert.Equal(expected, new JObject(text).GetValue<int>());
        }

        /// <summary>
        /// Covers text that is not whole (3.5), not a number, above int.MaxValue (2147483647),
        /// null, or empty. The lambda covers both the parse and the conversion, so a throw from
        /// either one counts.
        /// </summary>
        [Theory]
        [InlineData("3.5")]
        [InlineData("\"abc\"")]
        [InlineData("99999999999")]
        [InlineData("null")]
        [InlineData("")]
        public void AValueThatIsNoIntThrowsASerializerException(string text)
        {
            Assert.Throws<JSerializerException>(() => new JObject(text).GetValue<int>());
        }

        [Fact]
        public void TheSerializersOfEngineTypesAndEnumsRoundTrip()
        {
            var v = new Vector3(1.5f, -2f, 1e-3f);
            var q = Quaternion.Euler(10f, 20f, 30f);
            var d = new DateTime(2024, 2, 29, 23, 59, 58);
            Assert.Equal(v, new JObject(JSerializer.Serialize(v).ToString()).Deserialize<Vector3>());
            Assert.Equal(q, new JObject(JSerializer.Serialize(q).ToString()).Deserialize<Quaternion>());
            Assert.Equal(d, new JObject(JSerializer.Serialize(d).ToString()).Deserialize<DateTime>());
            // An enum is written as its name in a string, and reading it back ignores case, so
            // "exception" gives LogType.Exception.
            Assert.Equal("\"Exception\"", JSerializer.Serialize(LogType.Exception).ToString());
            Assert.Equal(LogType.Exception, new JObject("\"exception\"").Deserialize<LogType>());
        }

        /// <summary>
        /// Each entry pairs a label with the action that must throw; the label only shows which
        /// case failed.
        /// </summary>
        public static readonly TheoryData<string, Action> SerializerFaults = new TheoryData<string, Action>
        {
            { "no serializer for a type", () => JSerializer.Serialize(new Uri("http://localhost/")) },
            { "no serializer to read a type", () => JSerializer.Deserialize<Uri>(new JObject("{\"a\": 1}")) },
            { "no component serializer", () => JSerializer.Serialize(new GameObject("g").AddComponent<Light>()) },
            { "null data", () => JSerializer.Deserialize<Vector3>(null) },
            { "JSON null data", () => JSerializer.Deserialize<Vector3>(new JObject("null")) },
            { "null data into a component", () => JSerializer.DeserializeInto(new JObject("1"), new GameObject("g").transform) },
            { "element added to an object", () => new JObject("{\"a\": 1}").Add(new JObject(2)) },
            { "field without a name", () => new JObject().AddField(null, 1) },
        };

        [Theory]
        [MemberData(nameof(SerializerFaults))]
        public void SerializerFaultsThrowASerializerException(string fault, Action act)
        {
            Assert.NotNull(fault);
            Assert.Throws<JSerializerException>(act);
        }

        [Fact]
        public void AddFieldKeepsAFieldOfTheSameNameBesideItAndSetFieldReplacesIt()
        {
            var jo = new JObject();
            jo.AddField("a", 1);
            jo.AddField("b", 2);
            jo.AddField("a", 3);
            // AddField appends even when the name is already present, so Keys keeps both "a"
            // entries in the order they were added, and the indexer returns the first "a" (1).
            Assert.Equal(new[] { "a", "b", "a" }, jo.Keys);
            Assert.Equal(1, jo["a"].GetValue<int>());
            // SetField changes the value of "b" in place and leaves the order of keys as it was.
            jo.SetField("b", new JObject(4));
            Assert.Equal(new[] { "a", "b", "a" }, jo.Keys);
            Assert.Equal(4, jo["b"].GetValue<int>());
        }
    }
}
