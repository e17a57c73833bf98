/*
 * Exports the enrolments of one school year from the RegularEnv database as CSV, computing each
 * enrolment's final result in C#. GetSQL builds a query across three databases that returns an
 * empty COD_RESULTADO_MATRICULA and the raw result text. GetCSV maps that text and the row's level
 * through Utils.CalculaSituacao to a code and description, writes both back into the row, and
 * records per-row student and guardian ids in lPkAlunos and lPKEE. Utils.CriaCSV then serialises
 * and disposes the table. The lists are cleared only when rows are returned.
 */
using InovarMais.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace selneLor
{
    public class MatriculasRegular
    {
        /// <summary>
        /// Student ids per exported row, filled by GetCSV; repeated when a student has several
        /// rows.
        /// </summary>
        public List<int> lPkAlunos;

        // mantém os pks de encarregados de educação matriculados
        public List<int> lPKEE;

        public MatriculasRegular()
        {
            lPkAlunos = new List<int>();
            lPKEE = new List<int>();
        }

        /// <summary>
        /// Unlike the professional export, no connection check is made before the query.
        /// </summary>
        public string GetCSV(int anoLetivo)
        {
            System.Data.DataTable dt = SQL.Q(InovarMais.Core.Shared.BdItem.RegularEnv, GetSQL(anoLetivo));

            if (dt.Rows.Count == 0)
            {
                return "";
            }

            lPkAlunos.Clear();
            lPKEE.Clear();

            // The columns come from the query result, so they are made writable and widened to 50
            // characters before the loop overwrites their values; the int code is stored as its
            // text.
            dt.Columns["COD_RESULTADO_MATRICULA"].ReadOnly = false;
            dt.Columns["NOME_RESULTADO_MATRICULA"].ReadOnly = false;

            dt.Columns["COD_RESULTADO_MATRICULA"].MaxLength = 50;
            dt.Columns["NOME_RESULTADO_MATRICULA"].MaxLength = 50;
            
            foreach(System.Data.DataRow row in dt.Rows){
                
                int codNivel = 0;
                // COD_NIVEL_ESCOLAR_GRUPO comes from m.fk_nivel; an empty or non-numeric value
                // becomes 0.
                Int32.TryParse(row["COD_NIVEL_ESCOLAR_GRUPO"].ToString(), out codNivel);

                // The SQL already falls back to 'N/A' when both result sources are null; this also
                // covers text that is blank or only spaces, which Trim reduces to empty.
                string situacaoMatricula = row["NOME_RESULTADO_MATRICULA"].ToString().Trim();

                if (string.IsNullOrEmpty(situacaoMatricula))
                {
                    situacaoMatricula = "N/A";
                }

                // CalculaSituacao title-cases the text and matches it against ResultadoMatricula
                // field names or Description attributes. Text that matches neither throws
                // ArgumentException, which ends the export with the lists partly filled. For a
                // level equal to Nivel.EFA26, a Transita or Aprovado result becomes Concluiu.
                Situacao situacao = Utils.CalculaSituacao(situacaoMatricula, codNivel);

                row["COD_RESULTADO_MATRICULA"] = situacao.Codigo;
                row["NOME_RESULTADO_MATRICULA"] = situacao.Descricao;

                int pk = 0;
                // ERPPK_ALUNO is selected without a prefix, so only ERPPK_EE loses 'REG_', e.g.
                // 'REG_42' becomes 42; unparsable values are stored as 0.
                Int32.TryParse(row["ERPPK_ALUNO"].ToString().Replace("REG_", ""), out pk);
                lPkAlunos.Add(pk);

                int pkEE = 0;
                Int32.TryParse(row["ERPPK_EE"].ToString().Replace("REG_", ""), out pkEE);
                lPKEE.Add(pkEE);
            }

            return Utils.CriaCSV(dt);
        }

        public string GetSQL(int anoLetivo)
        {
            string dbEnv = InovarMais.Core.SQL.GetBdName(InovarMais.Core.Shared.BdItem.RegularEnv) + ".dbo.";
            string dbIdent = InovarMais.Core.SQL.GetBdName(InovarMais.Core.Shared.BdItem.Ident) + ".dbo.";
            // The declaration order differs from the placeholders: dbArral is passed as {1} and
            // dbIdent as {2}.
            string dbArral = InovarMais.Core.SQL.GetBdName(InovarMais.Core.Shared.BdItem.Arral) + ".dbo.";


            // {1} supplies SituacaoMatricula and the MISI school tables; {2} supplies
            // D_EscolasAgrupamento, D_NomeAnoEscolar and I_IdentAluno. The status date falls back
            // from DataSituacaoDaMatricula to DataMatricula. Left joins keep schools without a
            // MISI match, in which case the agrupamento falls back to the school code, and keep
            // enrolments with no evaluation. The collate clause lets the turma name concatenate
            // text from different databases.
            string sql =
@"
select distinct 
    'REG_' + cast(m.pk_matricula as varchar) ERPPK_MATRICULA, 
    m.FK_Aluno ERPPK_ALUNO, 
    t.AnoLectivo ANO_LECTIVO_MATRICULA, 
    s.Abreviatura COD_STATUS_MATRICULA, 
    s.Descricao NOME_STATUS_MATRICULA, 
    ISNULL(convert(datetime,m.DataSituacaoDaMatricula, 102), convert(datetime,m.DataMatricula,102)) 'DATA_STATUS_MATRICULA', 
    '' 'COD_RESULTADO_MATRICULA', 
    isnull(TransitaExtenso, isnull(AM.Avaliacao, 'N/A')) NOME_RESULTADO_MATRICULA, 
    '' DATA_RESULTADO_MATRICULA, 
    isnull(agrpMisi.Cod_Agrupamento, escMisi.Cod_Escola) COD_AGRUPAMENTO, 
    isnull(agrpMisi.Nome_Agrupamento, escMisi.Nome) NOME_AGRUPAMENTO, 
    escMisi.Cod_Escola COD_ESCOLA, 
    escMisi.Nome NOME_ESCOLA, 
    'REG_' + cast(t.PK_Turma as varchar) COD_TURMA, 
    anesc.NomeAbreviadoParaTurma + ' ' + t.Designacao collate database_default NOME_TURMA, 
    anesc.PK_NomeAnoEscolar COD_NIVEL_ESCOLAR, 
    anesc.Designacao NOME_NIVEL_ESCOLAR, 
    m.fk_nivel COD_NIVEL_ESCOLAR_GRUPO, 
    case anEsc.FK_NivelEnsino WHEN 5 THEN 'SEC' ELSE anEsc.NomeExtensoParaTurma END NOME_NIVEL_ESCOLAR_GRUPO, 
    'REG_' + cast(c.PK_Curso as varchar) COD_CURSO, 
    c.Nome + ' ' + c.DecretoLei NOME_CURSO, 
    isnull(M.EscalaoAse, '--') COD_ASE, 
    isnull(M.EscalaoAse, '--') NOME_ASE, 
    '' DATA_INICIO_ASE, '' VALOR_RENDIMENTO, '' VALOR_HABITACAO, '' VALOR_DESPESAS_SAUDE, 
    i.NElementosAgregado NR_PESSOAS_AGREGADO, 
    CASE ISNULL(m.AlunoComEnsinoArticulado, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_ENSINO_ARTICULADO, 
    CASE ISNULL(m.TemComputador, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_COMPUTADOR, 
    CASE ISNULL(m.TemInternet, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_INTERNET, 
    CASE ISNULL(m.UsaTransporte, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_TRANSPORTE_ESCOLAR, 
    CASE ISNULL(m.AutorizaSairLivre, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_LIVRE, 
    CASE ISNULL(m.AutorizaSairAlmoco, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ALMOCO, 
    CASE ISNULL(m.AutorizaSairTempo, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ULT_TEMPO, 
    'REG_' + cast(m.FK_EncarregadoEducacao as varchar) ERPPK_EE,
	CASE ISNULL(m.AlunoComNEE, 0) WHEN 1 THEN 'S' ELSE 'N' END NEE, 
	CASE ISNULL(m.CEI, 0) WHEN 1 THEN 'S' ELSE 'N' END CEI,
	m.NumeroOrdemTurma NUMERO_NA_TURMA  
from {0}M_Matricula M 
    join {0}m_turma t on PK_Turma = FK_Turma 
    join {1}[SituacaoMatricula] s on FK_SituacaoDaMatricula = PK_SituacaoMatricula 
    join {2}D_EscolasAgrupamento escAgrp on PK_EscolaAgrupamento = T.FK_Escola 
    left join {1}Escolas_MISI escMisi on escMisi.Cod_Escola = escAgrp.CodigoEscolaMISI 
    left join {1}Agrupamentos_MISI agrpMisi on agrpMisi.Cod_Agrupamento = escMisi.Agrup_ID 
    join {2}D_NomeAnoEscolar anEsc on anEsc.PK_NomeAnoEscolar = M.FK_AnoNaTurma 
    join {0}M_LinhaMatricula on PK_Matricula = FK_Matricula 
    join {0}M_OfertaTurno on PK_OfertaTurno = FK_OfertaTurno 
    join {0}M_OfertaCurricular on PK_OfertaCurricular = FK_OfertaCurricular 
    join {0}C_MatrizCurricular on PK_MatrizCurricular = FK_MatrizCurricular 
    join {0}C_Curso c on PK_Curso = FK_Curso 
    join {2}I_IdentAluno I on PK_IdentAluno = m.FK_Aluno
    left join {0}M_AvaliacaoMatriculaTurma AMT on AMT.FK_Matricula = m.PK_Matricula AND AMT.FK_Turma = m.FK_Turma
    left join {0}D_AvaliacaoMatricula AM on AM.PK_AvaliacaoMatricula = AMT.FK_AvaliacaoMatricula
where t.AnoLectivo = {3} ";

            return string.Format(sql, dbEnv, dbArral, dbIdent, anoLetivo);
        }
    }
}
