/*
 * Counts, for one school year, the lesson summaries recorded per class, subject and shift in each
 * of three periods on the regular-teaching database. The count is listed once for every student
 * enrolled in that shift. GetCSV runs the query from GetSQL without a prior connection check and
 * returns the Utils.CriaCVS2 output, or null when no row comes back.
 */
using System.Collections.Generic;
using InovarMais.Core;
using InovarMais.Core.Shared;

namespace selneLor
{
    public class AssiduidadeRelativaRegular
    {
        public List<string> GetCSV(int anoLetivo)
        {
            var tabela = SQL.Q(BdItem.Ensino_Regular, GetSQL(anoLetivo));
            if (tabela.Rows.Count == 0)
            {
                return null;
            }

            return Utils.CriaCVS2(tabela);
        }

        /// <summary>
        /// Period boundaries come from D_AnoLectivo in the ERP database, joined on the class year,
        /// while all teaching tables come from the regular database.
        /// </summary>
        public string GetSQL(int anoLetivo)
        {

            string dbReg = InovarMais.Core.SQL.GetBdName(BdItem.Ensino_Regular) + ".dbo.";
            string dbERP = InovarMais.Core.SQL.GetBdName(BdItem.ERP) + ".dbo.";

            // The three selects differ only in date window and label. 1P has no start date, so
            // every summary of the year's classes dated up to P1DataFim counts, while 2P and 3P
            // apply both bounds inclusively. UNION ALL keeps all periods, so one enrolment can
            // yield three rows, and the inner join with the grouped count drops shifts without
            // summaries in a window. The subject comes straight from OC.FK_MatrizCurricular and
            // the year column from the enrolment's own class, M.FK_Turma. Codes get a 'REG_'
            // prefix, e.g. subject 7 becomes 'REG_7'.
            return string.Format(@"
SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'REG_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'REG_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '1P' 'PeriodoLetivo' 
FROM {0}M_Matricula M 
    JOIN {0}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {0}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {0}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {0}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = OC.FK_MatrizCurricular 
    JOIN M_Turma TM ON TM.PK_Turma = M.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {0}P_ProfessorSumario PS 
            JOIN {0}M_Turma T ON T.PK_Turma = PS.FK_Turma 
            JOIN {1}D_AnoLectivo AN on AN.Ano = T.AnoLectivo
        WHERE T.AnoLectivo = {2} AND PS.DataSumario <= AN.P1DataFim
        GROUP BY FK_Turma, FK_OfertaTurno, FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno 

UNION ALL

SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'REG_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'REG_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '2P' 'PeriodoLetivo' 
FROM {0}M_Matricula M 
    JOIN {0}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {0}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {0}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {0}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = OC.FK_MatrizCurricular 
    JOIN M_Turma TM ON TM.PK_Turma = M.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {0}P_ProfessorSumario PS 
            JOIN {0}M_Turma T ON T.PK_Turma = PS.FK_Turma 
            JOIN {1}D_AnoLectivo AN on AN.Ano = T.AnoLectivo
        WHERE T.AnoLectivo = {2} AND (PS.DataSumario >= AN.P2DataInicio AND PS.DataSumario <= AN.P2DataFim)
        GROUP BY FK_Turma, FK_OfertaTurno, FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno

UNION ALL

SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'REG_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'REG_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '3P' 'PeriodoLetivo' 
FROM {0}M_Matricula M 
    JOIN {0}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {0}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {0}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {0}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = OC.FK_MatrizCurricular 
    JOIN M_Turma TM ON TM.PK_Turma = M.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {0}P_ProfessorSumario PS 
            JOIN {0}M_Turma T ON T.PK_Turma = PS.FK_Turma 
            JOIN {1}D_AnoLectivo AN on AN.Ano = T.AnoLectivo
        WHERE T.AnoLectivo = {2} AND (PS.DataSumario >= AN.P3DataInicio AND PS.DataSumario <= AN.P3DataFim)
        GROUP BY FK_Turma, FK_OfertaTurno, FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno",
    dbReg, dbERP, anoLetivo);
        }

    }
}
