/*
 * Tests the two attendance exports, which count lesson summaries per student, discipline and shift
 * within each term of a school year. Both tests load the same summaries through InsereSumarios.
 * They differ in how the curricular offer reaches the matrix: directly in the regular database,
 * and through C_DistribuicaoCurricular in the professional one. Both sides are sorted before
 * comparing, so line order is not part of the rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InovarMais.Core.Shared;
using Xunit;

namespace selneLor.Tests
{
    public class AssiduidadeTests : TesteBD
    {
        [Fact]
        public void Regular_SumariosPorPeriodo()
        {
            // The regular export reads the term dates from ERP, and the professional one reads
            // them from its own database.
            InsereSumarios(BdItem.Ensino_Regular, BdItem.ERP);
            Insere(BdItem.Ensino_Regular, "M_Matricula", new { PK_Matricula = 1, FK_Aluno = 11, FK_Turma = 1 });
            Insere(BdItem.Ensino_Regular, "M_OfertaCurricular", new { PK_OfertaCurricular = 1, FK_MatrizCurricular = 1, FK_Turma = 1 });

            Assert.Equal(Esperadas("REG_"), new AssiduidadeRelativaRegular().GetCSV(2025).OrderBy(l => l));
            // For a year with no classes the export returns null rather than an empty list.
            Assert.Null(new AssiduidadeRelativaRegular().GetCSV(2024));
        }

        [Fact]
        public void Profissional_SumariosPorPeriodo()
        {
            InsereSumarios(BdItem.FCT_Profissionalizante, BdItem.FCT_Profissionalizante);
            Insere(BdItem.FCT_Profissionalizante, "M_Matricula", new { PK_Matricula = 1, FK_Aluno = 11 });
            Insere(BdItem.FCT_Profissionalizante, "M_OfertaCurricular", new { PK_OfertaCurricular = 1, FK_DistribuicaoCurricular = 1, FK_Turma = 1 });
            Insere(BdItem.FCT_Profissionalizante, "C_DistribuicaoCurricular", new { PK_DistribuicaoCurricular = 1, FK_MatrizCurricular = 1 });

            Assert.Equal(Esperadas("PROF_"), new AssiduidadeRelativaProfissional().GetCSV(2025).OrderBy(l => l));

            // With its database gone the professional export returns an empty list instead of
            // throwing.
            Executa("drop database FCT_Profissionalizante");
            Assert.Empty(new AssiduidadeRelativaProfissional().GetCSV(2025));
        }

        /// <summary>
        /// Um aluno numa disciplina e num turno, com sumários no 1.º período (um no último dia),
        /// no primeiro e no último dia do 2.º, no último do 3.º e dois fora dos períodos.
        /// </summary>
        static void InsereSumarios(BdItem bd, BdItem bdAnoLectivo)
        {
            Insere(bdAnoLectivo, "D_AnoLectivo", new
            {
                Ano = 2025, P1DataFim = new DateTime(2025, 12, 15), P2DataInicio = new DateTime(2026, 1, 5), P2DataFim = new DateTime(2026, 3, 27),
                P3DataInicio = new DateTime(2026, 4, 13), P3DataFim = new DateTime(2026, 6, 30)
            });
            Insere(bd, "M_LinhaMatricula", new { FK_Matricula = 1, FK_OfertaTurno = 1 });
            Insere(bd, "M_OfertaTurno", new { PK_OfertaTurno = 1, FK_OfertaCurricular = 1, Numero = 2 });
            Insere(bd, "C_MatrizCurricular", new { PK_MatrizCurricular = 1, FK_Disciplina = 7 });
            Insere(bd, "M_Turma", new { PK_Turma = 1, AnoLectivo = 2025 });
            // Traced against the term dates, 2025-09-15 and 2025-12-15 fall in term 1, since a
            // term's end day counts. 2026-01-05, 2026-02-10 and 2026-03-27 fall in term 2, and
            // 2026-06-30 falls in term 3. 2025-12-20 lies between terms and 2026-07-01 after the
            // last one, so neither is counted. That gives the counts 2, 3 and 1.
            string[] datas = { "2025-09-15", "2025-12-15", "2025-12-20", "2026-01-05", "2026-02-10", "2026-03-27", "2026-06-30", "2026-07-01" };
            for (int pk = 1; pk <= datas.Length; pk++)
            {
                Insere(bd, "P_ProfessorSumario", new { PK_ProfessorSumario = pk, FK_OfertaTurno = 1, FK_Turma = 1, FK_Disciplina = 7, DataSumario = DateTime.Parse(datas[pk - 1]) });
            }
        }

        static IEnumerable<string> Esperadas(string prefixo)
        {
            // Student 11, the prefixed keys 1 and 7, shift number 2 and year 2025, followed by the
            // count and the term label.
            string inicio = "\"11\",\"" + prefixo + "1\",\"" + prefixo + "7\",\"2\",\"2025\",";
            return new[] { inicio + "\"2\",\"1P\"", inicio + "\"3\",\"2P\"", inicio + "\"1\",\"3P\"" }.OrderBy(l => l);
        }
    }
}
