/*
 * Declares a chainable key element that parses its data from a string.
 */
namespace Torvotor.Common.Context
{
    public interface IKeyElement
    {
        bool HasChildElement { get; }

        IKeyElement ChildElement { get; set; }

        void ParseData(string element);
    }
}
