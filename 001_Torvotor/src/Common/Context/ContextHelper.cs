/*
 * Static helpers that walk an object graph along a parsed key chain, reading one named property or
 * list index at each step. GetBeanProperty follows property names by reflection, starting with the
 * given element. The two GetContextProperty overloads skip the key's root element and descend from
 * the context through list indexes and property names. One overload takes a string-keyed
 * dictionary; the other accepts any object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torvotor.Common.Reflection;


namespace Torvotor.Common.Context
{
    public class ContextHelper
    {
        private ContextHelper(){}

        private static readonly IReflectionManager reflectionManager = 
            ReflectionManager.Instance;

        #region private static methods
        static object getProperty(object instance, string name){
            return reflectionManager.GetProperty(instance, name);
        }
        #endregion

        #region public static methods

        public static object GetBeanProperty(object instance, KeyElementProperty keyElement)
        {
            // A null element returns the instance itself; otherwise a chain a then b yields
            // instance.a.b. Each child is cast to KeyElementProperty, so a list element anywhere
            // in the chain throws InvalidCastException.
            if (keyElement != null){
                object info = getProperty(instance, keyElement.Name);
                while (keyElement.HasChildElement){
                    keyElement = (KeyElementProperty) keyElement.ChildElement;
                    info = reflectionManager.GetProperty(info, keyElement.Name);
                }
                return info;
            }
            return instance;
        }

        public static object GetContextProperty(IDictionary<string, object> context,
            IContextKey contextKey)
        {
            object info = context;
            IKeyElement rootNode = contextKey.Root;

            // The root element is never looked up: for the key ctx.user.name the walk reads
            // context["user"], then its "name" entry.
            while (rootNode.HasChildElement){
                rootNode = rootNode.ChildElement;                
                if (rootNode is KeyElementList){
                    KeyElementList el = (KeyElementList) rootNode;
                    IList list = (IList) info;
                    info = list[el.Index];
                }
                else if (rootNode is KeyElementProperty){
                    KeyElementProperty ep = (KeyElementProperty) rootNode;
                    // Each property step here needs the current value to be a string-keyed
                    // dictionary; a missing key throws KeyNotFoundException.
                    IDictionary<string, object> dict = (IDictionary<string, object>) info;
                    info = dict[ep.Name];
                    
                }
            }
            return info;
        }

        public static object GetContextProperty(object context, IContextKey contextKey)
        {
            object info = context;
            IKeyElement rootNode = contextKey.Root;

            while (rootNode.HasChildElement){
                rootNode = rootNode.ChildElement;                
                if (rootNode is KeyElementList){
                    KeyElementList el = (KeyElementList) rootNode;
                    IList list = (IList) info;
                    info = list[el.Index];
                }
                else if (rootNode is KeyElementProperty){
                    KeyElementProperty ep = (KeyElementProperty) rootNode;
                    // Non-generic dictionaries are read by key, and any other value has the
                    // property read by reflection. For example, ctx.items[2].Name reads
                    // context.items, then element 2, then its Name.
                    if (info is IDictionary){
                        IDictionary dict = (IDictionary)info;
                        info = dict[ep.Name];                        
                    }else{
                        info = reflectionManager.GetProperty(info, ep.Name);
                    }
                }
            }
            return info;
        }

        #endregion    
    }
}
