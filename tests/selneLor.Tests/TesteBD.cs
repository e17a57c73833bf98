using System;
using System.IO;
using System.Linq;
using System.Text;
using InovarMais.Core;
using InovarMais.Core.Shared;
using MySqlConnector;
using Xunit;

namespace selneLor.Tests
{
    [CollectionDefinition("BD", DisableParallelization = true)]
    public class ColecaoBD
    {
    }

    /// <summary>
    /// Base dos testes que leem as bases de dados: cada teste começa com as nove bases de dados
    /// recriadas e vazias a partir de stubs/mariadb/esquema.sql, e insere as suas próprias linhas.
    /// </summary>
    [Collection("BD")]
    public abstract class TesteBD
    {
        static readonly string Ligacao = Environment.GetEnvironmentVariable("INOVAR_SQL") ?? "Server=localhost;User ID=selnelor;Password=selnelor";

        protected TesteBD()
        {
            StringBuilder sql = new StringBuilder();
            foreach (BdItem bd in Enum.GetValues<BdItem>())
            {
                sql.AppendFormat("drop database if exists {0};", SQL.GetBdName(bd));
            }
            sql.Append(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "esquema.sql")));
            Executa(sql.ToString());
        }

        /// <summary>
        /// Insere cada objeto como uma linha da tabela: uma coluna por propriedade.
        /// </summary>
        protected static void Insere(BdItem bd, string tabela, params object[] linhas)
        {
            foreach (object linha in linhas)
            {
                var propriedades = linha.GetType().GetProperties();
                string sql = string.Format("insert into {0}.{1} ({2}) values ({3})", SQL.GetBdName(bd), tabela,
                    string.Join(",", propriedades.Select(p => p.Name)), string.Join(",", propriedades.Select(p => "@" + p.Name)));
                Executa(sql, propriedades.Select(p => new MySqlParameter("@" + p.Name, p.GetValue(linha))).ToArray());
            }
        }

        protected static void Executa(string sql, params MySqlParameter[] parametros)
        {
            using (MySqlConnection ligacao = new MySqlConnection(Ligacao))
            {
                ligacao.Open();
                MySqlCommand comando = new MySqlCommand(sql, ligacao);
                comando.Parameters.AddRange(parametros);
                comando.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Os campos de uma linha CSV em que cada valor vem entre aspas.
        /// </summary>
        protected static string[] Campos(string linha)
        {
            return linha.Substring(1, linha.Length - 2).Split("\",\"");
        }

        protected static string[] Linhas(string csv)
        {
            return csv.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
