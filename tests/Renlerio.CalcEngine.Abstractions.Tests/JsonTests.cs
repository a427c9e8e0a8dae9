/*
 * Round-trips the library's data and context types through Json.NET and checks the JSON shape
 * where it matters. A selection path is written as plain text, value types are written by full
 * type name, and an aggregate flag is kept. External functions are read back into an executor that
 * does not answer lookups.
 */
using System;
using Newtonsoft.Json;
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Formulas;
using Xunit;

namespace Renlerio.CalcEngine.Abstractions.Tests
{
    public class JsonTests
    {
        [Fact]
        public void ConfigDataRoundTrips()
        {
            var data = new ConfigData();
            data[new SelectionPath("Doors/1/Width")] = 80.0;
            data[new SelectionPath("Doors/2/Color")] = "Oak";
            data[new SelectionPath("Doors/2/Glazed")] = true;

            var read = JsonConvert.DeserializeObject<ConfigData>(JsonConvert.SerializeObject(data));

            // Debug strings include each value's type, so Double, String and Boolean must all come
            // back as themselves.
            Assert.Equal(data.ToDebugString(), read.ToDebugString());
        }

        [Fact]
        public void ConfigChangeWritesSelectionPathAsText()
        {
            var json = JsonConvert.SerializeObject(new ConfigChange("Doors/2/Width", 95.0));

            // SelectionPath is written as its text, not as an object.
            Assert.Equal("{\"SelectionPath\":\"Doors/2/Width\",\"Value\":95.0}", json);
            var read = JsonConvert.DeserializeObject<ConfigChange>(json);
            Assert.Equal(ConfigLevel.SelectionProperty, read.SelectionPath.ConfigLevel);
            Assert.Equal("Doors/2/Width", read.SelectionPath.ToString());
            Assert.Equal(95.0, read.Value);
            // A path of only white space reads back as null.
            Assert.Null(JsonConvert.DeserializeObject<ConfigChange>("{\"SelectionPath\":\" \"}").SelectionPath);
        }

        [Fact]
        public void PropertyReferenceRoundTripsWithAggregateFlag()
        {
            var json = JsonConvert.SerializeObject(new PropertyReference("[.Width]", true));

            var read = JsonConvert.DeserializeObject<PropertyReference>(json);

            Assert.Equal("[.Width]", read.ToString());
            Assert.True(read.IsRelative);
            Assert.True(read.IsInAggregateContext);
            // A default PropertyBinding's null PropRef survives the round trip.
            Assert.Null(JsonConvert.DeserializeObject<PropertyBinding>(JsonConvert.SerializeObject(new PropertyBinding())).PropRef);
        }

        [Fact]
        public void FormulaNodeRoundTripsWithValueTypes()
        {
            var root = new FormulaNode(FormulaNodeType.Function, "IF", typeof(decimal),
                new FormulaNode(FormulaNodeType.Constant, "true", typeof(bool)),
                new FormulaNode(FormulaNodeType.Property, "[Doors.Width]", typeof(double?)),
                new FormulaNode(FormulaNodeType.Constant, "1", typeof(int)),
                new FormulaNode(FormulaNodeType.Constant, "\"a\"", typeof(string)),
                new FormulaNode(FormulaNodeType.EmptyArgument, "", (Type)null));

            var json = JsonConvert.SerializeObject(root);
            var read = JsonConvert.DeserializeObject<FormulaNode>(json);

            // The type is written by its full name, so nullable double and a null type must
            // survive as well.
            Assert.Contains("\"ValueType\":\"System.Decimal\"", json);
            Assert.Equal(typeof(decimal), read.ValueType);
            Assert.Equal(new[] { typeof(bool), typeof(double?), typeof(int), typeof(string), null }, read.Children.ConvertAll(c => c.ValueType));
            Assert.Equal(FormulaNodeType.Property, read.Children[1].NodeType);
        }

        [Fact]
        public void ConfigContextReadsExternalFunctionsBackAsDefaultExecutor()
        {
            var json = "{\"Id\":\"C1\",\"ExternalFunctions\":{\"RegisteredFunctions\":[\"F\"]},\"Properties\":{\"Width\":{\"Type\":\"System.Int32\"}}}";

            var context = JsonConvert.DeserializeObject<ConfigContext>(json);

            Assert.Equal("C1", context.Id);
            Assert.Equal(typeof(int), context.Properties["Width"].Type);
            // The JSON listed "F", yet the executor read back throws NotSupportedException on any
            // IsRegistered call.
            Assert.Throws<NotSupportedException>(() => context.ExternalFunctions.IsRegistered("F"));
        }
    }
}
