// Stand-in for the core library's DataRows helpers: reading a DataRow column with a default.
using System;
using System.Data;
using System.Globalization;

namespace InovarMais.Core.Extensions.Data
{
    /// <summary>
    /// Leitura de colunas de uma DataRow sem exceções para colunas em falta ou nulas.
    /// </summary>
    public static class DataRows
    {
        /// <summary>
        /// O valor da coluna, ou null quando a coluna não existe ou é nula.
        /// </summary>
        public static object Try(this DataRow row, string column)
        {
            return Try<object>(row, column, null);
        }

        /// <summary>
        /// O valor da coluna convertido no tipo do valor por omissão, ou esse valor quando a coluna
        /// não existe ou é nula.
        /// </summary>
        public static T Try<T>(this DataRow row, string column, T defaultValue)
        {
            if (!row.Table.Columns.Contains(column) || row.IsNull(column))
            {
                return defaultValue;
            }

            object valor = row[column];
            if (valor is T)
            {
                return (T)valor;
            }

            return (T)Convert.ChangeType(valor, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
