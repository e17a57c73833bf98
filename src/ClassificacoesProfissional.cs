/*
 * Builds final-grade CSV lines for one school year from the vocational database. One part comes
 * from the subject-grade query in GetSQL, read through Utils.GetCSV2. The other comes from
 * completed course qualifications, each turned by RetornaAvaliacao into three hand-built lines for
 * PAP, FCT and the course mark. GetCSV concatenates them with subject grades first, and both
 * queries share the database prefix set in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InovarMais.Core;
using InovarMais.Core.Extensions.Data;
using InovarMais.Core.Shared;

namespace selneLor
{
    public class ClassificacoesProfissional
    {
        /// <summary>
        /// Holds the vocational database name plus '.dbo.', set once by the constructor and used by
        /// both queries.
        /// </summary>
        private string dbProf { get; set; }
        public ClassificacoesProfissional()
        {
            dbProf = InovarMais.Core.SQL.GetBdName(BdItem.FCT_Profissionalizante) + ".dbo.";
        }

        /// <summary>
        /// Returns an empty list when the database cannot be reached; a null or empty part is
        /// skipped, so the result is never null.
        /// </summary>
        public List<string> GetCSV(int anoLetivo)
        {
            var linhas = new List<string>();
            if (!SQL.CanConnectTo(BdItem.FCT_Profissionalizante)) { return linhas; }

            var avaliacoesProf = Utils.GetCSV2(BdItem.FCT_Profissionalizante, GetSQL(anoLetivo));
            var avaliacoesPAPFCTNC = GetCSV_AvaliacoesPAP_FCT_NC(anoLetivo);


            if (avaliacoesProf != null && avaliacoesProf.Any())
            {
                linhas.AddRange(avaliacoesProf);
            }

            if (avaliacoesPAPFCTNC != null && avaliacoesPAPFCTNC.Any())
            {
                linhas.AddRange(avaliacoesPAPFCTNC);
            }

            return linhas;
        }

        private string GetSQL(int anoLetivo)
        {

            // GRP keeps one enrolment line per student and subject, the lowest PK_LinhaMatricula
            // with a positive grade in the year, so repeated enrolments do not produce duplicate
            // grades. The grade date is the latest module date of that line. PT keeps the lowest
            // teacher key per shift, so a shift with several teachers still gives one grade. Every
            // row is written as a pass.
            return string.Format(@"
select   
    distinct 'NF_' + cast(lM.PK_LinhaMatricula as varchar) 'ERPPK_AVALIACAO',  
    M.FK_Aluno 'ERPPK_ALUNO',  
    T.AnoLectivo 'ANO_LECTIVO_MATRICULA',  
    '' 'COD_PERIODO',  
    '' 'NOME_PERIODO', 
    'NF' 'COD_TIPO_AVALIACAO',  
    'Nota Final' 'NOME_TIPO_AVALIACAO',  
    'NF' 'COD_AVALIACAO',  
    'Nota Final' 'NOME_AVALIACAO',  
    (select convert(datetime,max(DataNota),102) from {0}M_LinhaMatriculaModulo LMM Where LM.PK_LinhaMatricula = LMM.FK_LinhaMatricula) 'DATA_AVALIACAO',  
    'PROF_' + cast(D.PK_Disciplina as varchar) 'COD_DISCIPLINA',  
    d.NomeExtenso 'NOME_DISCIPLINA',  
    lm.ClassificacaoFinal 'RESULTADO_AVALIACAO',  
    1  'COD_RESULTADO_AVALIACAO',  
    'Passou' 'NOME_RESULTADO_AVALIACAO',  
    PT.FK_Professor 'ERPPK_PROF_AVALIACAO',  
    'N' 'AVALIACAO_OFICIAL',  
    ''  'OBS_AVALIACAO',  
    1 'NOTA_POSITIVA',  
    0 'NOTA_NEGATIVA' 
from {0}M_Matricula M  
    join {0}M_LinhaMatricula LM on LM.FK_Matricula = M.PK_Matricula  
    join {0}M_OfertaTurno OT on OT.PK_OfertaTurno = lm.FK_OfertaTurno  
    join {0}M_OfertaCurricular OC on Oc.PK_OfertaCurricular = OT.FK_OfertaCurricular  
    join {0}M_Turma T on OC.FK_Turma = T.PK_Turma  
    join {0}C_DistribuicaoCurricular DC on OC.FK_DistribuicaoCurricular = PK_DistribuicaoCurricular 
    join {0}C_MatrizCurricular MC on MC.PK_MatrizCurricular = DC.FK_MatrizCurricular  
    join {0}C_Disciplina D on D.PK_Disciplina = MC.FK_Disciplina  
    left join (select FK_OfertaTurno, min(FK_Professor) FK_Professor from {0}M_ProfessorTurno group by FK_OfertaTurno) PT on PT.FK_OfertaTurno = OT.PK_OfertaTurno
    join (
        select FK_Disciplina, fk_aluno, min(PK_LinhaMatricula) pk_linhamatricula
        from {0}M_Matricula M  
            join {0}M_LinhaMatricula LM on LM.FK_Matricula = M.PK_Matricula  
            join {0}M_OfertaTurno OT on OT.PK_OfertaTurno = lm.FK_OfertaTurno  
            join {0}M_OfertaCurricular OC on Oc.PK_OfertaCurricular = OT.FK_OfertaCurricular  
            join {0}M_Turma T on OC.FK_Turma = T.PK_Turma  
            join {0}C_DistribuicaoCurricular DC on OC.FK_DistribuicaoCurricular = PK_DistribuicaoCurricular 
            join {0}C_MatrizCurricular MC on MC.PK_MatrizCurricular = DC.FK_MatrizCurricular  
        where t.AnoLectivo = {1} and ClassificacaoFinal > 0
        group by FK_Disciplina, fk_aluno) as GRP 
    on GRP.FK_Aluno = m.FK_Aluno and grp.FK_Disciplina = d.PK_Disciplina and grp.pk_linhamatricula = lm.PK_LinhaMatricula
    where t.AnoLectivo = {1} and ClassificacaoFinal > 0",
    dbProf, anoLetivo);

        }

        /// <summary>
        /// Selects qualifications concluded in the year that have a letter date, and returns null
        /// when there are none. Each row adds three lines in the order PAP, FCT, NC.
        /// </summary>
        private List<string> GetCSV_AvaliacoesPAP_FCT_NC(int anoLetivo)
        {

            string sql = string.Format(@"
select PK_Habilitacao, pap, fct, MediaCurso, DataCartaCurso, AnoLectivoConclusao, M_Matricula.FK_Aluno 
from {0}M_Habilitacao  
    join {0}M_Matricula on PK_Matricula = FK_Matricula
where DataCartaCurso is not null AND AnoLectivoConclusao = {1} ", dbProf, anoLetivo);

            var tabela = SQL.Q(BdItem.FCT_Profissionalizante, sql);
            if (tabela.Rows.Count == 0)
            {
                return null;
            }

            var linhas = new List<string>();
            foreach (DataRow dr in tabela.Rows)
            {
                linhas.Add(this.RetornaAvaliacao("PAP", "PAP", dr));
                linhas.Add(this.RetornaAvaliacao("FCT", "FCT", dr));
                linhas.Add(this.RetornaAvaliacao("NC", "Nota Curso", dr));
            }

            return linhas;
        }

        /// <summary>
        /// Builds one line of 20 quoted, comma-separated fields in the column order of the select
        /// in GetSQL. The type is fixed to CI, the result to code 1 'Passou' and the official flag
        /// to N, while subject, teacher, notes and the last two fields stay empty.
        /// </summary>
        private string RetornaAvaliacao(string CodAvaliacao, string DescricaoAvaliacao, DataRow dr)
        {
            ArrayList converted = new ArrayList();

            // The grade column follows the code, so PAP reads PAP and FCT reads FCT, while 'Nota
            // Curso' reads MediaCurso.
            string columnName = DescricaoAvaliacao == "Nota Curso" ? "MediaCurso" : CodAvaliacao;

            // The key joins the code and the qualification key, e.g. PAP and 17 give 'PAP_17',
            // with 0 as the fallback key.
            converted.Add('"' + CodAvaliacao + "_" + DataRows.Try(dr, "PK_Habilitacao", 0).ToString() + '"');
            converted.Add('"' + DataRows.Try(dr, "FK_Aluno", "") + '"');
            converted.Add("\"" + DataRows.Try(dr, "AnoLectivoConclusao") + '"');
            converted.Add("\"\"");
            converted.Add("\"\"");
            converted.Add('"' + "CI" + '"');
            converted.Add('"' + "Classificação Interna" + '"');
            converted.Add('"' + CodAvaliacao + '"');
            converted.Add('"' + DescricaoAvaliacao + '"');
            // The query only returns rows that have a letter date, which is written here as
            // yyyy-MM-dd.
            converted.Add('"' + DataRows.Try(dr, "DataCartaCurso", new DateTime()).ToString("yyyy-MM-dd") + '"');
            converted.Add("\"\"");
            converted.Add("\"\"");
            // Grade taken from the column chosen above, falling back to 0.
            converted.Add("\"" + DataRows.Try(dr, columnName, 0) + "\"");
            converted.Add('"' + "1" + '"');
            converted.Add('"' + "Passou" + '"');
            converted.Add("\"\"");
            converted.Add('"' + "N" + '"');
            converted.Add("\"\"");
            converted.Add("\"\"");
            converted.Add("\"\"");

            return string.Join(",", converted.ToArray());
        }

    }
}
