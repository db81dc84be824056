/*
 * Parses a dotted key such as a.b[1][2].c into a chain of elements rooted at a property element.
 * Each dot-separated segment becomes a property element, followed by one list element per
 * bracketed index. The constructor builds the chain once, and Root exposes its head.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Torvotor.Common.Context
{
    public class ContextKey : IContextKey
    {
        readonly string key;
        KeyElementProperty root;

        public string RootName
        {
            get
            {
                return root.Name;
            }
        }

        public KeyElementProperty Root
        {
            get
            {
                return root;
            }
        }

        public ContextKey(string key)
        {
            // A null key leaves root unset, so RootName then throws NullReferenceException. Any
            // parse failure is rethrown as ContexKeyException carrying the key text.
            if (key != null){
                try{
                    this.key = key;
                    this.parseKeyElements(this.key);
                }catch (Exception ex){
                    throw new ContexKeyException(
                        "ContextKey :: Invalid context key. value: '" + key + "'", ex);
                }
            }
        }

        KeyElementProperty getRootElement(string rootKey){
            KeyElementProperty root = new KeyElementProperty();
            root.ParseData(rootKey);
            return root;
        }

        void parseKeyElements(string elements)
        {
            // child always points at the chain's tail; each new element is linked under it and
            // then becomes the new tail.
            IKeyElement child = null;
            foreach (String element in elements.Split(new char[] { '.' }))
            {
                IKeyElement aux = null;

                string name = element;
                string list = null;

                //es una lista ?
                if (this.isElementList(name)){
                    int index = name.IndexOf('[');
                    name = name.Substring(0, index);
                    list = element.Substring(index, element.Length - index);
                }
                aux = new KeyElementProperty();
                aux.ParseData(name);

                if (child == null){
                    this.root = (KeyElementProperty) aux;
                    child = this.root;
                }else{
                    child.ChildElement = aux;
                    child = aux;
                }

                if (list != null){
                    // Splitting [1][2] on '[' gives an empty first entry, which is skipped by
                    // starting at 1, then the entries 1] and 2], each parsed by KeyElementList.
                    string[] entities = list.Split(new char[] { '[' });
                    for (int i=1; i < entities.Length; i++)
                    {
                        string nList = entities[i];
                        aux = new KeyElementList();
                        aux.ParseData(nList);
                        child.ChildElement = aux;
                        child = aux;
                    }
                }
            }
        }

        bool isElementList(string element)
        {
            // Matches text such as [1] or [], so a segment like b[x] does not match and is kept
            // whole as a property name.
            Regex re = new Regex(@"[]*[[][0-9]*[]]");
            return re.IsMatch(element);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[key: ").Append(this.key);
            sb.Append(", elements: ").Append(this.root)
            .Append(" ]");
            return sb.ToString();
        }
    }
}
