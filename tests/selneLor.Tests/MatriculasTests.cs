/*
 * Tests both enrolment exports. Each writes one line per enrolment with its key prefixed REG_ or
 * PROF_, and records the student and guardian keys it met in lPkAlunos and lPKEE. Program.cs later
 * merges those lists to choose which students to export. The regular test traces how the result
 * text and the level give the situation code. The professional test checks fixed field positions
 * and what happens when its database is missing.
 */
using System;
using System.Linq;
using InovarMais.Core.Shared;
using Xunit;

namespace selneLor.Tests
{
    public class MatriculasTests : TesteBD
    {
        [Fact]
        public void Regular_RecalculaOResultadoPeloNivelEGuardaAsChaves()
        {
            Insere(BdItem.Arral, "SituacaoMatricula", new { PK_SituacaoMatricula = 1, Abreviatura = "MAT", Descricao = "Matriculado" });
            Insere(BdItem.Arral, "Escolas_MISI", new { Cod_Escola = 400001, Nome = "Escola Sede", Agrup_ID = 150001 });
            Insere(BdItem.Arral, "Agrupamentos_MISI", new { Cod_Agrupamento = 150001, Nome_Agrupamento = "Agrupamento" });
            Insere(BdItem.Ident, "D_EscolasAgrupamento", new { PK_EscolaAgrupamento = 1, CodigoEscolaMISI = 400001 });
            Insere(BdItem.Ident, "D_NomeAnoEscolar", new { PK_NomeAnoEscolar = 9, Designacao = "9º Ano", NomeAbreviadoParaTurma = "9º", NomeExtensoParaTurma = "3º Ciclo", FK_NivelEnsino = 3 });
            Insere(BdItem.RegularEnv, "M_Turma", new { PK_Turma = 1, AnoLectivo = 2025, Designacao = "A", FK_Escola = 1 });
            Insere(BdItem.RegularEnv, "M_OfertaTurno", new { PK_OfertaTurno = 1, FK_OfertaCurricular = 1 });
            Insere(BdItem.RegularEnv, "M_OfertaCurricular", new { PK_OfertaCurricular = 1, FK_MatrizCurricular = 1 });
            Insere(BdItem.RegularEnv, "C_MatrizCurricular", new { PK_MatrizCurricular = 1, FK_Curso = 1 });
            Insere(BdItem.RegularEnv, "C_Curso", new { PK_Curso = 1, Nome = "Ensino Básico", DecretoLei = "DL 55/2018" });
            // Only enrolment 2 has an evaluation linked through its class, and its TransitaExtenso
            // is null.
            Insere(BdItem.RegularEnv, "M_AvaliacaoMatriculaTurma", new { FK_Matricula = 2, FK_Turma = 1, FK_AvaliacaoMatricula = 1 });
            Insere(BdItem.RegularEnv, "D_AvaliacaoMatricula", new { PK_AvaliacaoMatricula = 1, Avaliacao = "Não Aprovado" });
            // Each tuple is key, level and result text, traced to the expected values below. Key 1
            // is level 3 with "Transita", which gives 3 Aprovado. Key 2 is level 26 with no text,
            // so it takes "Não Aprovado" from the evaluation and gives 7 Não Concluiu. Key 3 is
            // level 10 with "Aprovado", which gives 1 Transita. Key 4 has an empty text, which
            // gives 5 N/A.
            var matriculas = new[] { (1, 3, "Transita"), (2, 26, null), (3, 10, "Aprovado"), (4, 10, "") };
            foreach ((int pk, int nivel, string resultado) in matriculas)
            {
                Insere(BdItem.RegularEnv, "M_Matricula", new
                {
                    PK_Matricula = pk, FK_Aluno = 10 + pk, FK_Turma = 1, FK_SituacaoDaMatricula = 1, FK_AnoNaTurma = 9, fk_nivel = nivel,
                    DataMatricula = new DateTime(2025, 9, 1), TransitaExtenso = resultado, FK_EncarregadoEducacao = pk == 4 ? (int?)null : 20 + pk
                });
                Insere(BdItem.RegularEnv, "M_LinhaMatricula", new { FK_Matricula = pk, FK_OfertaTurno = 1 });
                Insere(BdItem.Ident, "I_IdentAluno", new { PK_IdentAluno = 10 + pk, NElementosAgregado = 3 });
            }

            MatriculasRegular regular = new MatriculasRegular();
            // Field 0 is the prefixed key, and fields 6 and 7 are the situation code and its
            // description.
            var resultados = Linhas(regular.GetCSV(2025)).Select(Campos).ToDictionary(c => c[0], c => c[6] + " " + c[7]);

            Assert.Equal("3 Aprovado", resultados["REG_1"]);
            Assert.Equal("7 Não Concluiu", resultados["REG_2"]);
            Assert.Equal("1 Transita", resultados["REG_3"]);
            Assert.Equal("5 N/A", resultados["REG_4"]);
            Assert.Equal(new[] { 11, 12, 13, 14 }, regular.lPkAlunos.OrderBy(pk => pk));
            // The missing guardian of enrolment 4 is recorded as 0, not skipped.
            Assert.Equal(new[] { 0, 21, 22, 23 }, regular.lPKEE.OrderBy(pk => pk));
        }

        [Fact]
        public void Profissional_ChavesPROFEResultadoNA()
        {
            Insere(BdItem.Ident, "D_EscolasAgrupamento", new { PK_EscolaAgrupamento = 1, CodigoEscola = 400001, NomeEscola = "Escola" });
            Insere(BdItem.Ident, "D_ESCOLA", new { CodigoEscola = 150001, NomeEscola = "Agrupamento" });
            Insere(BdItem.Ident, "I_IdentAluno", new { PK_IdentAluno = 11 }, new { PK_IdentAluno = 12 });
            Insere(BdItem.ProfissionalEnv, "M_Matricula",
                new { PK_Matricula = 1, FK_Aluno = 11, FK_SituacaoMatricula = 1, DataMatricula = new DateTime(2025, 9, 10), EncarregadoEducacao = 21 },
                new { PK_Matricula = 2, FK_Aluno = 12, FK_SituacaoMatricula = 1, DataMatricula = new DateTime(2025, 9, 10), EncarregadoEducacao = (int?)null });
            Insere(BdItem.ProfissionalEnv, "M_LinhaMatricula", new { FK_Matricula = 1, FK_OfertaTurno = 1 }, new { FK_Matricula = 2, FK_OfertaTurno = 1 });
            Insere(BdItem.ProfissionalEnv, "M_OfertaTurno", new { PK_OfertaTurno = 1, FK_OfertaCurricular = 1 });
            Insere(BdItem.ProfissionalEnv, "M_OfertaCurricular", new { PK_OfertaCurricular = 1, FK_Turma = 1, FK_DistribuicaoCurricular = 1 });
            Insere(BdItem.ProfissionalEnv, "M_Turma", new { PK_Turma = 1, AnoLectivo = 2025, Designacao = "B", FK_Ano = 10, FK_EscolaAgrupamento = 1 });
            Insere(BdItem.ProfissionalEnv, "C_DistribuicaoCurricular", new { PK_DistribuicaoCurricular = 1, FK_MatrizCurricular = 1 });
            Insere(BdItem.ProfissionalEnv, "C_MatrizCurricular", new { PK_MatrizCurricular = 1, FK_Curso = 1 });
            // The course is at level 5, and the expected line shows code 5 with N/A.
            Insere(BdItem.ProfissionalEnv, "C_Curso", new { PK_Curso = 1, Nome = "Técnico de Informática", FK_NivelEnsino = 5 });
            Insere(BdItem.ProfissionalEnv, "D_SituacaoMatricula", new { PK_SituacaoMatricula = 1, Abreviatura = "MAT", Descricao = "Matriculado" });
            Insere(BdItem.ProfissionalEnv, "D_NomeAnoEscolar", new { PK_NomeAnoEscolar = 10, Designacao = "10", FK_NivelEnsino = 5 });

            MatriculasProfissional profissional = new MatriculasProfissional();
            string[] linha = Campos(Linhas(profissional.GetCSV(2025)).Single(l => l.StartsWith("\"PROF_1\",")));

            // The school code 150001 comes from D_ESCOLA. Field 8 stays empty.
            Assert.Equal(new[] { "PROF_1", "11", "2025", "MAT", "Matriculado", "2025-09-10", "5", "N/A", "", "150001" }, linha.Take(10));
            // The year's designation "10" and class "B" are built into "10º Ano B". Each block of
            // fields begins again with the prefixed enrolment key.
            Assert.Equal(new[] { "PROF_1", "10º Ano B" }, linha.Skip(13).Take(2));
            Assert.Equal(new[] { "PROF_1", "Técnico de Informática" }, linha.Skip(19).Take(2));
            // The guardian key 21 is written with the same PROF_ prefix as the enrolment.
            Assert.Equal("PROF_21", linha[35]);
            Assert.Equal(new[] { 11, 12 }, profissional.lPkAlunos.OrderBy(pk => pk));
            Assert.Equal(new[] { 0, 21 }, profissional.lPKEE.OrderBy(pk => pk));

            Executa("drop database ProfissionalEnv");
            // Unlike the grades export, this export returns an empty string when its database is
            // missing.
            Assert.Equal("", new MatriculasProfissional().GetCSV(2025));
        }
    }
}
