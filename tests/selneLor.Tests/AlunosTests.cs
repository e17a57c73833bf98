/*
 * Checks that the student export writes one quoted CSV line per requested key found in
 * I_IdentAluno. It resolves nationality, postcode and each parent's education, profession, class
 * and employment through lookup tables in another database, and fills fixed values when those
 * links are missing. TesteBD's constructor recreates the databases empty, so the rows inserted
 * here are all the export can read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InovarMais.Core.Shared;
using Xunit;

namespace selneLor.Tests
{
    public class AlunosTests : TesteBD
    {
        [Fact]
        public void GetCVS_UmaLinhaPorAlunoComOsDadosDosPais()
        {
            // The lookup tables live in Profissionalizante while the students live in ERP, so the
            // export has to join across both databases. The keys here are the ones Ana's row
            // points to.
            Insere(BdItem.Profissionalizante, "Nacionalidade_MISI", new { PK_NacionalidadeMISI = 1, Nacionalidade = "Portuguesa" });
            Insere(BdItem.Profissionalizante, "T_CODIGOS_POSTAIS", new { ID = 5, Codigo = "4700", CP3 = "123", Localidade = "Braga" });
            Insere(BdItem.Profissionalizante, "TipoAbonoFamilia", new { PK_TipoAbonoFamilia = 2, Descricao = "Segurança Social" });
            Insere(BdItem.Profissionalizante, "FormacaoAcademica_MISI", new { PK_FormacaoAcademicaMISI = 3, FormacaoAcademica = "Licenciatura" });
            Insere(BdItem.Profissionalizante, "Profissao_MISI", new { PK_ProfissaoMISI = 4, Profissao = "Professor", Classe_id = 6 });
            Insere(BdItem.Profissionalizante, "ClasseProfissao_MISI", new { PK_ClasseProfissaoMISI = 6, CodClasseProf = 2, Classe_Profissao = "Especialistas" });
            Insere(BdItem.Profissionalizante, "SituacaoEmprego_MISI", new { PK_SituacaoEmpregoMISI = 7, SituacaoEmp = "Empregado" });
            // Ana fills every linked column, and her address holds a CR LF pair and a semicolon.
            // Rui has only keys and a name, so every lookup misses for him.
            Insere(BdItem.ERP, "I_IdentAluno",
                new
                {
                    PK_IdentAluno = 1, NumeroProcesso = 100, NOME = "Ana", NASCIMENTO = new DateTime(2010, 5, 4), ID_Nacionalidade = 1,
                    RESIDENCIA = "Rua A\r\nN.º 1; 2º", ID_Codigo_Postal = 5, SubsidioEntidade = 2, SubsidioNumero = "123",
                    Codigo_Nivel_Mae = 3, Codigo_Socio_Mae = 4, ID_SituacaoEmp_Mae = 7, Codigo_Nivel_Pai = 3, Codigo_Socio_Pai = 4, ID_SituacaoEmp_Pai = 7
                },
                new { PK_IdentAluno = 2, NumeroProcesso = 101, NOME = "Rui" });

            // Key 3 has no student row, so expecting only two lines shows that unknown keys are
            // dropped rather than written empty.
            string[] linhas = Linhas(new Alunos(new List<int> { 1, 2, 3 }).GetCVS());

            Assert.Equal(2, linhas.Length);
            string[] ana = Campos(linhas.Single(l => l.StartsWith("\"1\",")));
            // Here the address "Rua A\r\nN.º 1; 2º" becomes "Rua A  N.º 1, 2º": the CR and the LF
            // each turn into a space and the semicolon into a comma. The date is written as
            // yyyy-MM-dd.
            Assert.Equal(new[] { "2010-05-04", "1", "Portuguesa", "Rua A  N.º 1, 2º", "4700-123", "Braga" }, ana.Skip(5).Take(6));
            string[] pais = { "3", "Licenciatura", "4", "Professor", "2", "Especialistas", "7", "Empregado" };
            // Both parents point to the same rows, so the same eight fields repeat from index 18.
            Assert.Equal(pais.Concat(pais), ana.Skip(18));
            string[] rui = Campos(linhas.Single(l => l.StartsWith("\"2\",")));
            // With no postcode link the field is a fixed zero code, not an empty string.
            Assert.Equal("0000-000", rui[9]);
            string[] semDados = { "99999", "SEM DADOS", "999999", "SEM DADOS", "99999", "SEM DADOS", "99999", "SEM DADOS" };
            Assert.Equal(semDados.Concat(semDados), rui.Skip(18));

            // An empty key list gives an empty string, not null.
            Assert.Equal("", new Alunos(new List<int>()).GetCVS());
        }
    }
}
