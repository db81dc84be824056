/*
 * Key element naming a property or dictionary entry; ParseData stores the text verbatim, and Name
 * stays null until ParseData is called.
 */
using System.Text;

namespace Torvotor.Common.Context
{
	public class KeyElementProperty : AbstractKeyElement
	{
        string name;

		public string Name
        {
            get { return name; }
        }
         
		public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[").Append(" name:").Append(name);
            sb.Append(", ").Append(base.ToString()).Append("]");
            return sb.ToString();
        }

        public override void ParseData(string element){
            name = element;
        }
	}
}
