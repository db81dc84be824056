/*
 * Key element holding one list index parsed from bracket text.
 */
using System;
using System.Text;

namespace Torvotor.Common.Context
{
    public class KeyElementList : AbstractKeyElement
    {
        int index;

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[ index:").Append(index);
            sb.Append(", ").Append(base.ToString()).Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Receives the text after '['; for example, 2] gives index 2. Text without exactly one ']'
        /// throws FormatException, and a non-numeric part such as x] fails inside Convert.ToInt32.
        /// </summary>
        public override void ParseData(string element)
        {
            string[] parts = element.Split(new char[] { ']' });
            if (parts.Length == 2){
                index = Convert.ToInt32(parts[0]);
            }else{
                throw new FormatException("KeyElementList :: Invalid format for a list element. list element: '[" + element + "'");
            }       
        }
    }
}
