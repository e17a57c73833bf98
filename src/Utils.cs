using InovarMais.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace selneLor
{
    /// <summary>
    /// Formatting and result-mapping helpers shared by the exporters.
    /// </summary>
    public class Utils
    {

        #region Codigo Descricao

        /// <summary>
        /// Converte a descrição de um valor ou uma descrição de Enum num enteiro,
        /// se a string nao conseguir converter, lança um execption
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Descricao"></param>
        /// <returns></returns>
        public static T GetCodigoEnum<T>(string Descricao)
        {
            // Get the type of the enum
            Type type = typeof(T);
            // A value matches either by enum field name or by its Description attribute, checking
            // the name first for each field.
            Type descriptionType = typeof(System.ComponentModel.DescriptionAttribute);

            if (!type.IsEnum)
            {
                // T must be an enum, otherwise the reflection below has no meaning.
                throw new InvalidOperationException();
            }

            // Loop through each value in the enum and its fields
            foreach (var field in type.GetFields())
            {
                if (field.Name == Descricao)
                {
                    return (T)field.GetValue(null);
                }
                else
                {
                    // Check if there is a description on the enum and check the value
                    var attribute = Attribute.GetCustomAttribute(field, descriptionType) as System.ComponentModel.DescriptionAttribute;

                    if (attribute != null && attribute.Description == Descricao)
                    {
                        return (T)field.GetValue(null);
                    }
                }
            }

            // Called with the result text from the database, so any text matching neither a name
            // nor a description stops the export.
            throw new ArgumentException("Invalid parameter '" + Descricao + "' for function Utils.GetCodigoEnum.", "Descricao");
        }

        /// <summary>
        /// Recebe como parametro um valor de um Enum e devolve a descrição
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetEnumDescription(Enum value)
        {
            // Get the Description attribute value for the enum value
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());
            // With no Description attribute, the enum name itself is returned.
            System.ComponentModel.DescriptionAttribute[] attributes = (System.ComponentModel.DescriptionAttribute[])fi.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), 
                false);

            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0].Description;
            }
            else
            {
                return value.ToString();
            }
        }

        #endregion



        /// <summary>
        /// retorna um ficheiro csv a partir de uma datatable
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="ind">numero de colunas a ignorar a partir do fim</param>
        /// <returns></returns>
        public static string CriaCSV(System.Data.DataTable dt, int ind = 0)
        {
            // Every value is quoted and trimmed, and an embedded quote is doubled.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Returns the empty string for no rows, so callers cannot tell an empty table from a
            // failed query through this method alone.
            if (dt.Rows.Count == 0) return sb.ToString();

            foreach (System.Data.DataRow dr in dt.Rows)
            {
                ArrayList arr = new ArrayList();

                object[] items = dr.ItemArray;

                // ind drops that many trailing columns. With ind 1 and 25 columns, indexes 0 to 23
                // are written.
                for (int i = 0; i < items.Length - ind; i++)
                {
                    // Dates are written as yyyy-MM-dd. DBNull falls to the else branch and becomes
                    // "".
                    if (items[i].GetType().Name == "DateTime")
                    {
                        arr.Add("\"" + ((DateTime)items[i]).ToString("yyyy-MM-dd") + "\"");
                    }
                    else
                    {
                        arr.Add("\"" + items[i].ToString().Trim().Replace("\"", "\"\"") + "\"");
                    }
                }

                if (arr.Count > 0)
                    sb.AppendLine(string.Join(",", arr.ToArray()));
            }

            // Disposes the caller's table, so it must not be used after this call.
            dt.Dispose();
            return sb.ToString();
        }

        /// <summary>
        /// Retorna uma lista de strings a partir de uma datatable, cada string é um linha do ficheiro csv
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="ind">numero de colunas a ignorar a partir do fim</param>
        /// <returns></returns>
        public static List<string> CriaCVS2(System.Data.DataTable dt, int ind = 0)
        {
            List<string> lst = new List<string>();
            // Returns null for no rows, unlike CriaCSV, which returns "".
            if (dt.Rows.Count == 0) return null;

            foreach (System.Data.DataRow dr in dt.Rows)
            {
                ArrayList arr = new ArrayList();

                object[] items = dr.ItemArray;

                // ind drops that many trailing columns. With ind 0 and 10 columns, indexes 0 to 9
                // are written.
                for (int i = 0; i < items.Length - ind; i++)
                {
                    if (items[i].GetType().Name == "DateTime")
                    {
                        arr.Add("\"" + ((DateTime)items[i]).ToString("yyyy-MM-dd") + "\"");
                    }
                    else
                    {
                        arr.Add("\"" + items[i].ToString().Trim().Replace("\"", "\"\"") + "\"");
                    }
                }

                if (arr.Count > 0)
                    lst.Add(string.Join(",", arr.ToArray()));
            }

            dt.Dispose();
            return lst;
        }

        /// <summary>
        /// Cria a instrução in para uma colecção de inteiros
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public static string BuildIn(IEnumerable<int> lst)
        {
            // "(-1)" keeps the SQL IN clause valid for an empty list and is expected to match no
            // key.
            if (lst == null || lst.Count() == 0)
            {
                return "(-1)";
            }

            return "(" + string.Join(",", lst.ToArray()) + ")";
        }

        public static string GetCSV(InovarMais.Core.Shared.BdItem bd, string _sql)
        {
            // A query failure reaches the caller, so it is not written as an empty export.
            System.Data.DataTable dt = SQL.Q(bd, _sql);

            if (dt.Rows.Count == 0)
            {
                return "";
            }

            return CriaCSV(dt);
        }

        public static List<string> GetCSV2(InovarMais.Core.Shared.BdItem bd, string _sql)
        {
            System.Data.DataTable dt = SQL.Q(bd, _sql);

            if (dt.Rows.Count == 0)
            {
                return null;
            }

            return CriaCVS2(dt);
        }

        /// <summary>
        /// Retorna a data no formato pretendido
        /// </summary>
        /// <returns></returns>
        public static string DaDataParaFicheiro()
        {
            DateTime dt = DateTime.Now;

            // Produces yyyyMMddHHmmss from local time, for example 2024, 3, 5, 9, 7, 2 giving
            // "20240305090702".
            return dt.Year + DoisDigitos(dt.Month) + DoisDigitos(dt.Day) + DoisDigitos(dt.Hour) + DoisDigitos(dt.Minute) + DoisDigitos(dt.Second);
        }

        /// <summary>
        /// Calcula a situação de matricula final, ciclo por ciclo, tambem funciona para calcular as situações dos alunos de EFA
        /// </summary>
        /// <param name="situacaoMatricula"></param>
        /// <param name="nivel"></param>
        public static Situacao CalculaSituacao(string situacaoMatricula, int nivel)
        {
            // Title-casing with the current culture makes the match case-insensitive for single
            // words, as "transita" becomes "Transita". The result still has to equal an enum name
            // or description exactly.
            string situacaoMatriculaOrg = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(situacaoMatricula);
            
            // EFA25 and the 2nd and 3rd cycles map pass/fail to Aprovado/NaoAprovado, EFA26 maps
            // them to Concluiu/NaoConcluiu, and every other level maps them to
            // Transita/NaoTransita.
            if (nivel == (int)Nivel.EFA25 || nivel == (int)Nivel.II_Ciclo || nivel == (int)Nivel.III_Ciclo)
            {
                return CalculaSituacaoFinalCiclo(situacaoMatriculaOrg);
            }
            else if (nivel == (int)Nivel.EFA26)
            {
                return CalculaSituacaoFinal12Ano(situacaoMatriculaOrg);
            }
            else
            {
                return CalculaSituacaoFinalRestantes(situacaoMatriculaOrg);
            }
        }

        #region Privados

        /// <summary>
        /// retorna um 0 a frente de um número
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private static string DoisDigitos(int num)
        {
            // Pads to two digits, for example 7 becomes "07".
            if (num < 10) return "0" + num.ToString();

            return num.ToString();
        }

        /// <summary>
        /// Calcula as situações finais de matrícula para as turmas finais de Ciclo
        /// </summary>
        public static Situacao CalculaSituacaoFinalCiclo(string situacaoMatricula)
        {
            Situacao situacao = new Situacao();

            int codSituacao = (int)GetCodigoEnum<ResultadoMatricula>(situacaoMatricula);

            // Transita and Aprovado are treated as the same outcome, and any other result passes
            // through with its own code and the title-cased text.
            if (codSituacao == (int)ResultadoMatricula.Transita || codSituacao == (int)ResultadoMatricula.Aprovado)
            {
                situacao.Codigo = (int)ResultadoMatricula.Aprovado;
                situacao.Descricao = GetEnumDescription(ResultadoMatricula.Aprovado);
            }
            else if (codSituacao == (int)ResultadoMatricula.NaoTransita || codSituacao == (int)ResultadoMatricula.NaoAprovado)
            {
                situacao.Codigo = (int)ResultadoMatricula.NaoAprovado;
                situacao.Descricao = GetEnumDescription(ResultadoMatricula.NaoAprovado);
            }
            else
            {
                situacao.Codigo = codSituacao;
                situacao.Descricao = situacaoMatricula;
            }

            return situacao;
        }

        /// <summary>
        /// Calcula as situações finais de matrícula para as turmas de 12º ano
        /// </summary>
        public static Situacao CalculaSituacaoFinal12Ano(string situacaoMatricula)
        {
            Situacao situacao = new Situacao();

            int codSituacao = (int)GetCodigoEnum<ResultadoMatricula>(situacaoMatricula);

            if (codSituacao == (int)ResultadoMatricula.Transita || codSituacao == (int)ResultadoMatricula.Aprovado)
            {
                situacao.Codigo = (int)ResultadoMatricula.Concluiu;
                situacao.Descricao = GetEnumDescription(ResultadoMatricula.Concluiu);
            }
            else if (codSituacao == (int)ResultadoMatricula.NaoTransita || codSituacao == (int)ResultadoMatricula.NaoAprovado)
            {
                situacao.Codigo = (int)ResultadoMatricula.NaoConcluiu;
                situacao.Descricao = GetEnumDescription(ResultadoMatricula.NaoConcluiu);
            }
            else
            {
                situacao.Codigo = codSituacao;
                situacao.Descricao = situacaoMatricula;
            }

            return situacao;
        }

        /// <summary>
        ///  Calcula as situações finais de matrícula para as turmas de Normais e que não sejam o ultimo ano do ciclo
        /// </summary>
        public static Situacao CalculaSituacaoFinalRestantes(string situacaoMatricula)
        {
            Situacao situacao = new Situacao();

            int codSituacao = (int)GetCodigoEnum<ResultadoMatricula>(situacaoMatricula);

            if (codSituacao == (int)ResultadoMatricula.Transita || codSituacao == (int)ResultadoMatricula.Aprovado)
            {
                situacao.Codigo = (int)ResultadoMatricula.Transita;
                situacao.Descricao = GetEnumDescription(ResultadoMatricula.Transita);
            }
            else if (codSituacao == (int)ResultadoMatricula.NaoTransita || codSituacao == (int)ResultadoMatricula.NaoAprovado)
            {
                situacao.Codigo = (int)ResultadoMatricula.NaoTransita;
                situacao.Descricao = GetEnumDescription(ResultadoMatricula.NaoTransita);
            }
            else
            {
                situacao.Codigo = codSituacao;
                situacao.Descricao = situacaoMatricula;
            }

            return situacao;
        }

        #endregion
    }

    /// <summary>
    /// The result code and description that get written into an enrolment row.
    /// </summary>
    public class Situacao
    {
        public int Codigo { get; set; }

        public string Descricao { get; set; }
    }
}
