/*
 * Pins down the Utils rules that the exports depend on. These are the situation computed from a
 * result text and a level, enum lookup by name or description, and the two CSV builders.
 */
using System;
using System.Data;
using InovarMais.Core;
using Xunit;

namespace selneLor.Tests
{
    /// <summary>
    /// As regras de Utils em que as exportações assentam.
    /// </summary>
    public class UtilsTests
    {
        /// <summary>
        /// Levels 2 and 3 turn Transita into Aprovado, levels 25 and 26 into Aprovado or Concluiu,
        /// and other levels into Transita. Text matching ignores case.
        /// </summary>
        [Theory]
        [InlineData("Transita", 2, 3, "Aprovado")]
        [InlineData("Não Transita", 25, 4, "Não Aprovado")]
        [InlineData("aprovado", 26, 6, "Concluiu")]
        [InlineData("Não Aprovado", 26, 7, "Não Concluiu")]
        [InlineData("Aprovado", 10, 1, "Transita")]
        [InlineData("Não Aprovado", 10, 2, "Não Transita")]
        [InlineData("N/A", 3, 5, "N/A")]
        public void CalculaSituacao_DaOResultadoDoNivel(string resultado, int nivel, int codigo, string descricao)
        {
            Situacao situacao = Utils.CalculaSituacao(resultado, nivel);

            Assert.Equal(codigo, situacao.Codigo);
            Assert.Equal(descricao, situacao.Descricao);
        }

        [Fact]
        public void CalculaSituacao_ResultadoDesconhecidoLancaExcecao()
        {
            // A result text that matches no value throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Utils.CalculaSituacao("Reprovou", 10));
        }

        [Fact]
        public void GetCodigoEnum_PeloNomeOuPelaDescricao()
        {
            Assert.Equal(ResultadoMatricula.NaoTransita, Utils.GetCodigoEnum<ResultadoMatricula>("NaoTransita"));
            // The enum value is found either by its name or by its Description attribute.
            Assert.Equal(ResultadoMatricula.NaoTransita, Utils.GetCodigoEnum<ResultadoMatricula>("Não Transita"));
        }

        [Fact]
        public void CriaCSV_E_CriaCVS2_DeixamDeForaAsUltimasColunasPedidasEDobramAsAspas()
        {
            Func<DataTable> tabela = () =>
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("Nome", typeof(string));
                dt.Columns.Add("Data", typeof(DateTime));
                dt.Columns.Add("Nulo", typeof(string));
                dt.Columns.Add("Chave", typeof(int));
                dt.Rows.Add(" Ana \"Bela\" ", new DateTime(2025, 3, 5, 10, 30, 0), DBNull.Value, 7);
                return dt;
            };

            // CriaCSV trims the value, doubles the quotes, keeps only the date and writes null as
            // empty. Given 1, it drops the last column, and it ends the line with a newline.
            // CriaCVS2 keeps every column and returns lines without newlines.
            Assert.Equal("\"Ana \"\"Bela\"\"\",\"2025-03-05\",\"\"" + Environment.NewLine, Utils.CriaCSV(tabela(), 1));
            Assert.Equal(new[] { "\"Ana \"\"Bela\"\"\",\"2025-03-05\",\"\",\"7\"" }, Utils.CriaCVS2(tabela()));
        }
    }
}
