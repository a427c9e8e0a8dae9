/*
 * Checks property lookup on ConfigContext and the exact messages of the engine's exceptions,
 * including how each message embeds the path, name or value it was built with.
 */
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Exceptions;
using Renlerio.CalcEngine.SpecialValues;
using Xunit;

namespace Renlerio.CalcEngine.Abstractions.Tests
{
    public class ContextAndExceptionTests
    {
        [Fact]
        public void ConfigContextFindsPropertyIgnoringCase()
        {
            var context = new ConfigContext
            {
                Properties = new PropertyContextLookup { ["Width"] = new PropertyContext { Type = typeof(double) } }
            };

            // Only Properties is filled; the lookup finds Width whatever its case.
            Assert.True(context.TryGetProperty(new PropertyReference("[doors.WIDTH]"), out var property));
            Assert.Equal(typeof(double), property.Type);
            Assert.False(context.TryGetProperty(new PropertyReference("[Doors.Height]"), out _));
            // With a null second argument the lookup fails and sets the out value to null.
            Assert.False(context.TryGetProperty(new PropertyReference("Width", null), out var none));
            Assert.Null(none);
        }

        [Fact]
        public void ExceptionMessagesNameTheirValues()
        {
            var path = new SelectionPath("Doors/1/Width");

            Assert.Equal("A function named 'FOO' could not be found.",
                new FunctionNotFoundException(path, "FOO").Message);
            Assert.Equal("The value '@x' parsed returned an external formula token index 'Doors/1/Width' which cannot be supported.",
                new InvalidExternalTokenException(path, "@x").Message);
            // The message names only the index 3, not the (0, 2) range it was built with.
            Assert.Equal("The specified index '3' was outside the range of available function arguments",
                new FunctionArgumentIndexOutOfRangeException("FOO", 3, (0, 2)).Message);
            Assert.Equal("A special value of 'DivideByZeroError' ('Doors/1/Width') was encountered.",
                new SpecialValueException(path, SpecialValue.DivideByZeroError).Message);
            // RecalcNeededException reports the NeedsRecalculation special value in the same
            // message form as SpecialValueException.
            Assert.Equal("A special value of 'NeedsRecalculation' ('Doors/1/Width') was encountered.",
                new RecalcNeededException(path).Message);
        }
    }
}
