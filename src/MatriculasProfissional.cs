/*
 * Exports the enrolments of one school year from the ProfissionalEnv database as CSV text. GetCSV
 * checks that the database can be reached and runs the query built by GetSQL. It then records one
 * student id and one guardian id per returned row in lPkAlunos and lPKEE, and passes the table to
 * Utils.CriaCSV, which quotes every value, writes no header and disposes the table. The two lists
 * are public state that callers read after GetCSV. They are cleared only when rows come back, so
 * an unreachable database or an empty year leaves the previous call's ids in place.
 */
using InovarMais.Core;
using System;
using System.Collections.Generic;

namespace selneLor
{
    public class MatriculasProfissional
    {

        /// <summary>
        /// One entry per exported row, in row order, so a student with several distinct rows
        /// appears several times.
        /// </summary>
        public List<int> lPkAlunos = new List<int>();
        // mantém os pks de encarregados de educação matriculados
        public List<int> lPKEE = new List<int>();

        /// <summary>
        /// Returns an empty string when the connection check fails or the year has no rows;
        /// otherwise one CSV line per row, in the SELECT's column order.
        /// </summary>
        public string GetCSV(int anoLetivo)
        {
            if (!SQL.CanConnectTo(InovarMais.Core.Shared.BdItem.ProfissionalEnv))
            {
                return "";
            }

            System.Data.DataTable dt = SQL.Q(InovarMais.Core.Shared.BdItem.ProfissionalEnv, GetSQL(anoLetivo));

            if (dt.Rows.Count == 0)
            {
                return "";
            }

            lPkAlunos.Clear();
            lPKEE.Clear();

            foreach (System.Data.DataRow row in dt.Rows) {
                int pk = 0;
                // ERPPK_ALUNO is the bare m.FK_Aluno, so the Replace finds nothing here; a value
                // that fails to parse, such as an empty one, is stored as 0 because TryParse
                // leaves 0 on failure.
                Int32.TryParse(row["ERPPK_ALUNO"].ToString().Replace("PROF_", ""), out pk);
                lPkAlunos.Add(pk);

                int pkEE = 0;
                // ERPPK_EE is built as 'PROF_' plus the guardian key, so 'PROF_123' becomes 123
                // after the prefix is removed.
                Int32.TryParse(row["ERPPK_EE"].ToString().Replace("PROF_", ""), out pkEE);
                lPKEE.Add(pkEE);
            }
            
            return Utils.CriaCSV(dt);
        }

        public string GetSQL(int anoLetivo)
        {
            // The .dbo. suffix lets the query address tables by database.dbo.table, so one
            // statement can join the environment database with the identity database.
            string dbEnv = InovarMais.Core.SQL.GetBdName(InovarMais.Core.Shared.BdItem.ProfissionalEnv) + ".dbo.";
            string dbIdent = InovarMais.Core.SQL.GetBdName(InovarMais.Core.Shared.BdItem.Ident) + ".dbo.";


            // {0} is the environment database, {1} the identity database and {2} the integer year.
            // DISTINCT collapses rows that repeat identically because of the joins through
            // enrolment lines and curricular offers. The result code is always '5' with 'N/A'.
            // ESCGlobal is a single row of D_ESCOLA cross-joined to every row, and its code and
            // name take precedence over the school's own for the agrupamento columns. If D_ESCOLA
            // is empty, the inner join returns no rows.
            string sql =
@"
select distinct 
    'PROF_' + cast(m.pk_matricula as varchar) ERPPK_MATRICULA, 
    m.FK_Aluno ERPPK_ALUNO, 
    t.AnoLectivo ANO_LECTIVO_MATRICULA, 
    s.Abreviatura COD_STATUS_MATRICULA, 
    s.Descricao NOME_STATUS_MATRICULA, 
    m.DataMatricula DATA_STATUS_MATRICULA, 
    '5' COD_RESULTADO_MATRICULA, 
    'N/A' NOME_RESULTADO_MATRICULA, 
    '' DATA_RESULTADO_MATRICULA, 
    isnull(ESCGlobal.CodigoEscola, ESC.CodigoEscola) COD_AGRUPAMENTO, 
    isnull(ESCGlobal.NomeEscola, ESC.NomeEscola) NOME_AGRUPAMENTO, 
    ESC.CodigoEscola COD_ESCOLA, 
    ESC.NomeEscola NOME_ESCOLA,  
    'PROF_' + cast(t.PK_Turma as varchar) COD_TURMA, 
    cast(anEsc.designacao as varchar) + 'º Ano ' + cast(t.Designacao as varchar) NOME_TURMA, 
    anesc.PK_NomeAnoEscolar COD_NIVEL_ESCOLAR, 
    anesc.Designacao NOME_NIVEL_ESCOLAR, 
    C.FK_NivelEnsino COD_NIVEL_ESCOLAR_GRUPO, 
    case anEsc.FK_NivelEnsino WHEN 5 THEN 'SEC' ELSE cast(anEsc.FK_NivelEnsino as varchar) + 'º Ciclo' END NOME_NIVEL_ESCOLAR_GRUPO, 
    'PROF_' + cast(c.PK_Curso as varchar) COD_CURSO, 
    c.Nome NOME_CURSO, 
    isnull(M.EscalaoAse, '--') COD_ASE, 
    isnull(M.EscalaoAse, '--') NOME_ASE, 
    '' DATA_INICIO_ASE, '' VALOR_RENDIMENTO, '' VALOR_HABITACAO, '' VALOR_DESPESAS_SAUDE, 
    i.NElementosAgregado NR_PESSOAS_AGREGADO, 
    'N' TEM_ENSINO_ARTICULADO, 
    CASE ISNULL(m.TemComputador, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_COMPUTADOR, 
    CASE ISNULL(m.TemInternet, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_INTERNET, 
    CASE ISNULL(m.UsaTransporte, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_TRANSPORTE_ESCOLAR, 
    CASE ISNULL(m.AutorizaSairLivre, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_LIVRE, 
    CASE ISNULL(m.AutorizaSairAlmoco, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ALMOCO, 
    CASE ISNULL(m.AutorizaSairTempo, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ULT_TEMPO, 
    'PROF_' + cast(m.EncarregadoEducacao as varchar) ERPPK_EE,
	CASE ISNULL(m.AlunoComNEE, 0) WHEN 1 THEN 'S' ELSE 'N' END NEE, 
	CASE ISNULL(m.AlunoCEI, 0) WHEN 1 THEN 'S' ELSE 'N' END CEI,
	m.NumeroOrdemTurma NUMERO_NA_TURMA   
from {0}M_Matricula M 
    join {0}M_LinhaMatricula LM on FK_Matricula = PK_Matricula 
    join {0}M_OfertaTurno on PK_OfertaTurno = FK_OfertaTurno 
    join {0}M_OfertaCurricular on PK_OfertaCurricular = FK_OfertaCurricular 
    join {0}M_Turma T on PK_Turma = FK_Turma 
    join {0}C_DistribuicaoCurricular on PK_DistribuicaoCurricular = FK_DistribuicaoCurricular 
    join {0}C_MatrizCurricular on PK_MatrizCurricular = FK_MatrizCurricular 
    join {0}C_Curso C on PK_Curso = FK_Curso 
    join {0}D_SituacaoMatricula s on PK_SituacaoMatricula = FK_SituacaoMatricula 
    join {1}I_IdentAluno I on PK_IdentAluno = m.FK_Aluno 
    join {0}D_NomeAnoEscolar anEsc on anEsc.PK_NomeAnoEscolar = t.FK_Ano 
    join {1}D_EscolasAgrupamento ESC on T.FK_EscolaAgrupamento = PK_EscolaAgrupamento
    join (select top 1 * from {1}D_ESCOLA) AS ESCGlobal ON 1 = 1 
where t.AnoLectivo = {2}";

            // anoLetivo is an int, so the inserted text is only digits.
            return string.Format(sql, dbEnv, dbIdent, anoLetivo);
        }
    }
}
