/*
 * Base for one link in a key's chain of elements: each element may point to a single child, and
 * subclasses set their own data from text through ParseData.
 */
using System.Text;

namespace Torvotor.Common.Context
{
    public abstract class AbstractKeyElement : IKeyElement
    {
        IKeyElement childElement;

        #region IKeyElement Members

        public bool HasChildElement
        {
            get { return childElement != null; }
        }

        public IKeyElement ChildElement
        {
            get
            {
                return childElement;
            }
            set
            {
                childElement = value;
            }
        }

        #endregion

        public abstract void ParseData(string element);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Appending the child calls its ToString, so printing a root prints the whole chain; a
            // null child adds nothing.
            sb.Append("child element:").Append(childElement);
            return sb.ToString();
        }
    }
}
