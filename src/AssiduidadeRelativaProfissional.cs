/*
 * Counts, for one school year, the lesson summaries recorded per class, subject and shift in each
 * of three periods on the vocational database. Each count is paired with every student enrolled in
 * that shift. GetCSV checks the connection first, runs the query from GetSQL and turns the table
 * into lines with Utils.CriaCVS2.
 */
using System.Collections.Generic;
using InovarMais.Core;
using InovarMais.Core.Shared;

namespace selneLor
{
    public class AssiduidadeRelativaProfissional
    {
        /// <summary>
        /// Gives an empty list when the database cannot be reached but null when the query returns
        /// no rows, so callers must handle both results.
        /// </summary>
        public List<string> GetCSV(int anoLetivo)
        {
            if (!SQL.CanConnectTo(BdItem.FCT_Profissionalizante))
            {
                return new List<string>();
            }

            // AulasDadas in each row is the number of summaries counted for that class, shift and
            // subject within the row's period.
            var tabela = SQL.Q(BdItem.FCT_Profissionalizante, GetSQL(anoLetivo));
            if (tabela.Rows.Count == 0)
            {
                return null;
            }

            return Utils.CriaCVS2(tabela);
        }

        private string GetSQL(int anoLetivo)
        {
            // Only the vocational database is needed, so every table in the query gets this one
            // prefix.
            string dbProf = InovarMais.Core.SQL.GetBdName(BdItem.FCT_Profissionalizante) + ".dbo.";

            // The three selects differ only in date window and label. 1P counts summaries dated up
            // to P1DataFim with no start date, 2P those from P2DataInicio to P2DataFim, and 3P
            // those from P3DataInicio to P3DataFim. UNION ALL keeps all periods, so one enrolment
            // can yield three rows. The inner join with the grouped count drops any class, subject
            // and shift without summaries in that window, and DISTINCT collapses repeated
            // enrolment lines. The subject is reached through C_DistribuicaoCurricular, and codes
            // get a 'PROF_' prefix, e.g. class 12 becomes 'PROF_12'.
            return string.Format(@"
SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'PROF_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'PROF_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '1P' 'PeriodoLetivo'
FROM {0}M_Matricula M  
    JOIN {0}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {0}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {0}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {0}C_DistribuicaoCurricular DC ON DC.PK_DistribuicaoCurricular = OC.FK_DistribuicaoCurricular 
    JOIN {0}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = DC.FK_MatrizCurricular 
    JOIN {0}M_Turma TM ON TM.PK_Turma = OC.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {0}P_ProfessorSumario PS 
            JOIN {0}M_Turma T ON T.PK_Turma = PS.FK_Turma
            JOIN {0}D_AnoLectivo AN ON AN.Ano = T.AnoLectivo 
        WHERE T.AnoLectivo = {1} AND PS.DataSumario <= P1DataFim 
        GROUP BY FK_Turma, FK_OfertaTurno,  FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno 

UNION ALL

SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'PROF_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'PROF_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '2P' 'PeriodoLetivo'
FROM {0}M_Matricula M  
    JOIN {0}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {0}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {0}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {0}C_DistribuicaoCurricular DC ON DC.PK_DistribuicaoCurricular = OC.FK_DistribuicaoCurricular 
    JOIN {0}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = DC.FK_MatrizCurricular 
    JOIN {0}M_Turma TM ON TM.PK_Turma = OC.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {0}P_ProfessorSumario PS 
            JOIN {0}M_Turma T ON T.PK_Turma = PS.FK_Turma
            JOIN {0}D_AnoLectivo AN ON AN.Ano = T.AnoLectivo 
        WHERE T.AnoLectivo = {1} AND ( PS.DataSumario >= P2DataInicio AND PS.DataSumario <= P2DataFim)
        GROUP BY FK_Turma, FK_OfertaTurno,  FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno 

UNION ALL

SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'PROF_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'PROF_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '3P' 'PeriodoLetivo'
FROM {0}M_Matricula M  
    JOIN {0}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {0}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {0}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {0}C_DistribuicaoCurricular DC ON DC.PK_DistribuicaoCurricular = OC.FK_DistribuicaoCurricular 
    JOIN {0}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = DC.FK_MatrizCurricular 
    JOIN {0}M_Turma TM ON TM.PK_Turma = OC.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {0}P_ProfessorSumario PS 
            JOIN {0}M_Turma T ON T.PK_Turma = PS.FK_Turma
            JOIN {0}D_AnoLectivo AN ON AN.Ano = T.AnoLectivo 
        WHERE T.AnoLectivo = {1} AND ( PS.DataSumario >= P3DataInicio AND PS.DataSumario <= P3DataFim)
        GROUP BY FK_Turma, FK_OfertaTurno,  FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno ",
    dbProf, anoLetivo);
        }


    }
}
