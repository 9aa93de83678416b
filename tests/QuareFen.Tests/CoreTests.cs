/*
 * Checks the library's shared helpers: the error handler that discards errors, the comparer that
 * matches by reference, and the source-generated JSON context for a few collection types.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using QuareFen.Serialization;
using Xunit;

namespace QuareFen.Tests
{
    public class CoreTests
    {
        [Fact]
        public void DoNothingDiscardsErrors()
        {
            IErrorHandler handler = ErrorHandler.DoNothing;

            // Passes only if discarding does not throw.
            handler.HandleError(new InvalidOperationException());
        }

        [Fact]
        public void ReferenceEqualityComparerKeepsEqualButDistinctObjectsApart()
        {
            // Built at run time, so there are two distinct instances with equal text. A literal
            // would be interned and give one reference.
            var first = new string('a', 3);
            var second = new string('a', 3);
            // Adding first twice stores it once, so the set holds two entries.
            var set = new HashSet<string>(ReferenceEqualityComparer<string>.Instance) { first, second, first };
            var dictionary = new Dictionary<string, int>(ReferenceEqualityComparer<string>.Instance) { [first] = 1, [second] = 2 };

            Assert.Equal(2, set.Count);
            Assert.Equal(1, dictionary[first]);
            // The literal is a third reference, so it is not found even though its text is equal.
            Assert.False(dictionary.ContainsKey("aaa"));
        }

        [Fact]
        public void JsonContextRoundTripsTheListedCollections()
        {
            var context = JsonSourceGenerationContext.Default;
            var map = new Dictionary<long, string> { [1] = "one", [2] = "two" };

            var json = JsonSerializer.Serialize(map, context.DictionaryInt64String);

            // The long keys are written as JSON strings, because JSON object names must be
            // strings.
            Assert.Equal("{\"1\":\"one\",\"2\":\"two\"}", json);
            Assert.Equal(map, JsonSerializer.Deserialize(json, context.DictionaryInt64String));
            Assert.Equal(new List<double> { 1.5, -2 }, JsonSerializer.Deserialize("[1.5,-2]", context.ListDouble));
            Assert.Equal("[\"a\",\"b\"]", JsonSerializer.Serialize(new[] { "a", "b" }, context.IEnumerableString));
        }
    }
}
