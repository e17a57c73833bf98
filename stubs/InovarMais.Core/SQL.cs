// Stand-in for the core library's SQL class: runs selneLor's T-SQL queries on MariaDB, which stands
// in for the SQL Server databases (stubs/mariadb/start runs it). Only the members that selneLor
// calls, and one translation of the few T-SQL forms that MariaDB reads otherwise.
using System;
using System.Data;
using System.Text.RegularExpressions;
using InovarMais.Core.Shared;
using MySqlConnector;

namespace InovarMais.Core
{
    /// <summary>
    /// Acesso às bases de dados: uma ligação por base de dados, definida em INOVAR_SQL.
    /// </summary>
    public static class SQL
    {
        /// <summary>
        /// Servidor, utilizador e palavra-passe, sem base de dados: a variável de ambiente
        /// INOVAR_SQL, ou o servidor que stubs/mariadb/start arranca.
        /// </summary>
        static string Ligacao
        {
            get
            {
                return Environment.GetEnvironmentVariable("INOVAR_SQL") ?? "Server=localhost;User ID=selnelor;Password=selnelor";
            }
        }

        /// <summary>
        /// O nome da base de dados: o nome do próprio item.
        /// </summary>
        public static string GetBdName(BdItem bd)
        {
            return bd.ToString();
        }

        /// <summary>
        /// Verdadeiro quando a base de dados abre; falso sem servidor ou sem essa base de dados.
        /// </summary>
        public static bool CanConnectTo(BdItem bd)
        {
            try
            {
                using (MySqlConnection ligacao = Abre(bd))
                {
                    return true;
                }
            }
            catch (MySqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Corre a consulta numa ligação à base de dados e devolve as linhas numa DataTable
        /// preenchida pelo data adapter, com colunas que se podem escrever.
        /// </summary>
        public static DataTable Q(BdItem bd, string sql)
        {
            using (MySqlConnection ligacao = Abre(bd))
            {
                new MySqlCommand("set session sql_mode = 'MSSQL'", ligacao).ExecuteNonQuery();

                DataTable tabela = new DataTable();
                new MySqlDataAdapter(Traduz(sql), ligacao).Fill(tabela);
                return tabela;
            }
        }

        static MySqlConnection Abre(BdItem bd)
        {
            MySqlConnectionStringBuilder dados = new MySqlConnectionStringBuilder(Ligacao);
            dados.Database = GetBdName(bd);
            // Sem pool, para que uma base de dados que deixou de existir não abra numa ligação antiga.
            dados.Pooling = false;

            MySqlConnection ligacao = new MySqlConnection(dados.ConnectionString);
            try
            {
                ligacao.Open();
            }
            catch
            {
                ligacao.Dispose();
                throw;
            }
            return ligacao;
        }

        /// <summary>
        /// Passa para MariaDB as formas de T-SQL que as consultas usam: "select top N" para
        /// "limit N"; e, fora dos literais, db.dbo.Tabela, isnull, convert(datetime, x, 102),
        /// cast como varchar, "collate database_default", "+" entre textos (|| no modo MSSQL)
        /// e um literal seguido de um alias entre plicas ('' 'COD_X'), que MariaDB juntaria num só
        /// texto. Os nomes entre [ ] lê o modo MSSQL.
        /// </summary>
        static string Traduz(string sql)
        {
            Match top;
            while ((top = Regex.Match(sql, @"\bselect\s+top\s+(\d+)\s", RegexOptions.IgnoreCase)).Success)
            {
                int inicio = top.Index + top.Length, fim = inicio, nivel = 0;
                bool literal = false;
                for (; fim < sql.Length; fim++)
                {
                    char c = sql[fim];
                    if (c == '\'') literal = !literal;
                    else if (!literal && c == '(') nivel++;
                    else if (!literal && c == ')' && nivel-- == 0) break;
                }

                sql = sql.Substring(0, top.Index) + "select " + sql.Substring(inicio, fim - inicio) + " limit " + top.Groups[1].Value + sql.Substring(fim);
            }

            // As partes pares estão fora dos literais, as ímpares são os literais.
            string[] partes = Regex.Split(sql, "('(?:[^']|'')*')");
            for (int i = 0; i < partes.Length; i += 2)
            {
                string parte = partes[i];
                if (i > 0 && i < partes.Length - 1 && parte.Length > 0 && parte.Trim().Length == 0)
                {
                    partes[i] = " as ";
                    continue;
                }

                parte = Regex.Replace(parte, @"\.dbo\.", ".", RegexOptions.IgnoreCase);
                parte = Regex.Replace(parte, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
                parte = Regex.Replace(parte, @"\bconvert\s*\(\s*datetime\s*,\s*((?:[^()]|\([^()]*\))+?)\s*,\s*102\s*\)", "cast($1 as datetime)", RegexOptions.IgnoreCase);
                parte = Regex.Replace(parte, @"\bas\s+varchar\b", "as char", RegexOptions.IgnoreCase);
                parte = Regex.Replace(parte, @"\s*\bcollate\s+database_default\b", "", RegexOptions.IgnoreCase);
                partes[i] = parte.Replace("+", "||");
            }

            return string.Concat(partes);
        }
    }
}
