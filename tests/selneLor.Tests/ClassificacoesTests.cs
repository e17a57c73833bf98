/*
 * Tests the professional grades export, which turns enrolment lines and completion records into
 * quoted CSV lines with fixed field positions. The expected array is compared in order, so the NF
 * line must come before the PAP, FCT and NC lines of each completion. A dropped database must give
 * an empty result.
 */
using System;
using InovarMais.Core.Shared;
using Xunit;

namespace selneLor.Tests
{
    public class ClassificacoesTests : TesteBD
    {
        [Fact]
        public void GetCSV_NotaFinalEPAP_FCT_NC()
        {
            BdItem bd = BdItem.FCT_Profissionalizante;
            Insere(bd, "M_Matricula", new { PK_Matricula = 1, FK_Aluno = 11 });
            Insere(bd, "M_LinhaMatricula",
                new { PK_LinhaMatricula = 10, FK_Matricula = 1, FK_OfertaTurno = 1, ClassificacaoFinal = 0 },
                new { PK_LinhaMatricula = 11, FK_Matricula = 1, FK_OfertaTurno = 1, ClassificacaoFinal = 14 },
                new { PK_LinhaMatricula = 12, FK_Matricula = 1, FK_OfertaTurno = 1, ClassificacaoFinal = 16 });
            Insere(bd, "M_LinhaMatriculaModulo",
                new { FK_LinhaMatricula = 11, DataNota = new DateTime(2026, 2, 1) },
                new { FK_LinhaMatricula = 11, DataNota = new DateTime(2026, 5, 20) },
                new { FK_LinhaMatricula = 12, DataNota = new DateTime(2026, 6, 1) });
            Insere(bd, "M_OfertaTurno", new { PK_OfertaTurno = 1, FK_OfertaCurricular = 1 });
            // Two teachers share the shift, and the expected NF line shows teacher 5.
            Insere(bd, "M_ProfessorTurno", new { FK_OfertaTurno = 1, FK_Professor = 6 }, new { FK_OfertaTurno = 1, FK_Professor = 5 });
            Insere(bd, "M_OfertaCurricular", new { PK_OfertaCurricular = 1, FK_DistribuicaoCurricular = 1, FK_Turma = 1 });
            Insere(bd, "C_DistribuicaoCurricular", new { PK_DistribuicaoCurricular = 1, FK_MatrizCurricular = 1 });
            Insere(bd, "C_MatrizCurricular", new { PK_MatrizCurricular = 1, FK_Disciplina = 7 });
            Insere(bd, "C_Disciplina", new { PK_Disciplina = 7, NomeExtenso = "Programação" });
            Insere(bd, "M_Turma", new { PK_Turma = 1, AnoLectivo = 2025 });
            // Only completion 3 has a certificate date, and only it gives PAP, FCT and NC lines,
            // each dated with that certificate. Completion 4 gives none.
            Insere(bd, "M_Habilitacao",
                new { PK_Habilitacao = 3, FK_Matricula = 1, pap = 17, fct = 15, MediaCurso = 16, DataCartaCurso = new DateTime(2026, 7, 10), AnoLectivoConclusao = 2025 },
                new { PK_Habilitacao = 4, FK_Matricula = 1, pap = 10, fct = 10, MediaCurso = 10, DataCartaCurso = (DateTime?)null, AnoLectivoConclusao = 2025 });

            // Shared middle of the three completion lines: student, year, two empty fields and the
            // internal classification type.
            string interna = "\"11\",\"2025\",\"\",\"\",\"CI\",\"Classificação Interna\",";
            string[] esperadas =
            {
                "\"NF_11\",\"11\",\"2025\",\"\",\"\",\"NF\",\"Nota Final\",\"NF\",\"Nota Final\",\"2026-05-20\",\"PROF_7\",\"Programação\",\"14\",\"1\",\"Passou\",\"5\",\"N\",\"\",\"1\",\"0\"",
                "\"PAP_3\"," + interna + "\"PAP\",\"PAP\",\"2026-07-10\",\"\",\"\",\"17\",\"1\",\"Passou\",\"\",\"N\",\"\",\"\",\"\"",
                "\"FCT_3\"," + interna + "\"FCT\",\"FCT\",\"2026-07-10\",\"\",\"\",\"15\",\"1\",\"Passou\",\"\",\"N\",\"\",\"\",\"\"",
                "\"NC_3\"," + interna + "\"NC\",\"Nota Curso\",\"2026-07-10\",\"\",\"\",\"16\",\"1\",\"Passou\",\"\",\"N\",\"\",\"\",\"\""
            };
            Assert.Equal(esperadas, new ClassificacoesProfissional().GetCSV(2025));

            Executa("drop database FCT_Profissionalizante");
            // Without the database the export returns an empty list rather than throwing.
            Assert.Empty(new ClassificacoesProfissional().GetCSV(2025));
        }
    }
}
