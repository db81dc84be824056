/*
 * Collects named values for a query's @ placeholders and adds them to a command in the order they
 * were given. Every value is first turned into invariant-culture text. For SQLType.Int that text
 * is parsed back into a long, so Add("ID", 42, SQLType.Int) yields @ID as Int64 42, while
 * non-numeric text there throws FormatException. A null value stays null under DbType.String.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Torvotor.Core.DataAccess.Parameter
{
    /// <summary>
    /// The values of a query's @ placeholders, each added under its name without the @.
    /// </summary>
    public class SQLParameters
    {
        private readonly List<Tuple<string, object, DbType>> parameters = new List<Tuple<string, object, DbType>>();

        public void Add(string name, object value)
        {
            Add(name, value, SQLType.String);
        }

        public void Add(string name, object value, SQLType type)
        {
            string text = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == SQLType.Int && text != null)
            {
                parameters.Add(Tuple.Create("@" + name, (object)long.Parse(text, CultureInfo.InvariantCulture), DbType.Int64));
            }
            else
            {
                parameters.Add(Tuple.Create("@" + name, (object)text, DbType.String));
            }
        }

        internal void AddTo(IDbCommand command)
        {
            foreach (Tuple<string, object, DbType> parameter in parameters)
            {
                SQLCommandHelper.InsertParameter(command, parameter.Item1, parameter.Item2, parameter.Item3);
            }
        }
    }
}
