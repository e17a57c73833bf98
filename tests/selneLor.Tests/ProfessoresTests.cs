/*
 * Tests the teacher export, which starts from D_Professor in Ident and adds personal, contract and
 * qualification data from the Pessoal database. Each teacher gets one code and description for the
 * chosen qualification. When the Pessoal database is gone, every teacher still gets a line with
 * the same field count, filled only from Ident.
 */
using System;
using System.Linq;
using InovarMais.Core.Shared;
using Xunit;

namespace selneLor.Tests
{
    public class ProfessoresTests : TesteBD
    {
        [Fact]
        public void GetCSV_MaiorHabilitacaoSemPK_PessoalOuLinhaReduzida()
        {
            Insere(BdItem.Pessoal, "T_CODIGOS_POSTAIS", new { PK_CodigoPostal = 1, Codigo = "4700", CP3 = "001", Localidade = "Braga" });
            Insere(BdItem.Pessoal, "ME_Acessos", new { PK_MEAcessos = 1, VinculoContinente = "Quadro" });
            Insere(BdItem.Pessoal, "CategoriaProfissional", new { PK_CategoriaProfissional = 1, CATEGORIA = "Docente" });
            // These descriptions are never what the export writes, so the exported pairs do not
            // come from this table's text.
            foreach (int codigo in new[] { 2, 4, 5, 9, 17, 30 })
            {
                Insere(BdItem.Pessoal, "ME_FormacaoAcademica", new { PK_FormacaoAcademica = codigo, FormacaoAcademica = "Grau " + codigo });
            }
            // Teacher 1 has qualifications 4 and 5, teacher 2 has 2 and 17, teacher 3 has 9, and
            // teacher 4 has 30.
            var habilitacoes = new[] { new[] { 4, 5 }, new[] { 2, 17 }, new[] { 9 }, new[] { 30 } };
            for (int pk = 1; pk <= habilitacoes.Length; pk++)
            {
                // The tax number is the only value the D_Professor and Pessoal rows share, so it
                // is what links them.
                Insere(BdItem.Ident, "D_Professor", new { PK_Professor = pk, Nome = "Prof " + pk, NumeroContribuinte = "10000000" + pk });
                Insere(BdItem.Pessoal, "Pessoal", new
                {
                    PK_Pessoal = 100 + pk, CF = "10000000" + pk, Sexo = "F", DATA_NAS = new DateTime(1980, 1, pk), ID_CodPostal = 1,
                    Vinculo = 1, DATAINIC = new DateTime(2010, 9, 1), ID_Categoria = 1
                });
                foreach (int codigo in habilitacoes[pk - 1])
                {
                    Insere(BdItem.Pessoal, "PessoalHabilitacoes", new { FK_Pessoal = 100 + pk, Habilitacao = codigo });
                }
            }

            var professores = Linhas(new Professores().GetCSV()).Select(Campos).ToDictionary(c => c[0]);

            // Fields 14 and 15 are the qualification code and description.
            Assert.Equal(new[] { "5", "Doutoramento" }, professores["1"].Skip(14).Take(2));
            Assert.Equal(new[] { "1", "Licenciatura" }, professores["2"].Skip(14).Take(2));
            Assert.Equal(new[] { "9", "Básico (3º ciclo)" }, professores["3"].Skip(14).Take(2));
            Assert.Equal(new[] { "12", "Outra" }, professores["4"].Skip(14).Take(2));
            // Birth date, three empty fields, the joined postcode and the locality.
            Assert.Equal(new[] { "1980-01-01", "", "", "", "4700-001", "Braga" }, professores["1"].Skip(4).Take(6));
            // Every line has 23 fields and ends with the category.
            Assert.All(professores.Values, campos => Assert.Equal(23, campos.Length));
            Assert.All(professores.Values, campos => Assert.Equal("Docente", campos.Last()));

            Executa("drop database Pessoal");
            string[][] reduzidas = Linhas(new Professores().GetCSV()).Select(Campos).ToArray();

            // The fallback keeps all four teachers and the same 23 fields, with key, name and tax
            // number first.
            Assert.Equal(4, reduzidas.Length);
            Assert.All(reduzidas, campos => Assert.Equal(23, campos.Length));
            Assert.Contains(reduzidas, campos => campos.Take(4).SequenceEqual(new[] { "1", "Prof 1", "100000001", "" }));
        }
    }
}
