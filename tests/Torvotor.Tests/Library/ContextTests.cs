/*
 * Checks that ContextHelper.GetContextProperty follows a ContextKey path through dictionaries and
 * lists, and through object properties and arrays. It also checks that ContextKey rejects
 * malformed index brackets.
 */
using System.Collections.Generic;
using Torvotor.Common.Context;
using Xunit;

namespace Torvotor.Tests.Library
{
    public class ContextTests
    {
        class Item
        {
            /// <summary>
            /// Lower case, so the key's "name" segment matches the property as well as the
            /// dictionary key.
            /// </summary>
            public string name { get; set; }
        }

        [Fact]
        public void ReadsNestedDictionariesListsAndProperties()
        {
            // The context has no "ctx" entry, so the leading "ctx" segment is not looked up. Index
            // 1 picks the second item, whose name is "b".
            ContextKey key = new ContextKey("ctx.items[1].name");
            var context = new Dictionary<string, object>
            {
                { "items", new List<object> { new Dictionary<string, object> { { "name", "a" } },
                                              new Dictionary<string, object> { { "name", "b" } } } }
            };
            Assert.Equal("b", ContextHelper.GetContextProperty(context, key));

            // The same key applied to an object's array property and item property gives "y".
            object beans = new { items = new[] { new Item { name = "x" }, new Item { name = "y" } } };
            Assert.Equal("y", ContextHelper.GetContextProperty(beans, key));
        }

        [Theory]
        [InlineData("ctx.items[]")]
        [InlineData("ctx.items[1]x]")]
        public void MalformedKeyRaisesContexKeyException(string key)
        {
            Assert.Throws<ContexKeyException>(() => new ContextKey(key));
        }
    }
}
