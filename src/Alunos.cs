/*
 * Exports identity and parent data for a chosen set of students as CSV. The constructor renders
 * the key list once into SQL list text. GetCVS then builds the query, runs it on the ERP
 * connection and hands the table to Utils.CriaCSV. Student rows come from the ERP database and
 * every lookup table from the vocational database, so both database names are resolved when the
 * query is built.
 */
using System.Collections.Generic;
using System.Linq;
using InovarMais.Core;
using InovarMais.Core.Shared;

namespace selneLor
{
    public class Alunos
    {
        /// <summary>
        /// Set only in the constructor and pasted right after 'in' in the query, so it must already
        /// be a complete SQL list expression.
        /// </summary>
        private string strIds { get; set; }

        public Alunos(List<int> lPkAlunos)
        {
            this.strIds = Utils.BuildIn(lPkAlunos);
        }

        /// <summary>
        /// Returns an empty string when no key matches, otherwise the CSV of the whole result
        /// table.
        /// </summary>
        public string GetCVS()
        {
            var tabela = SQL.Q(BdItem.ERP, GetSQL());
            if (tabela.Rows.Count == 0)
            {
                return "";
            }
            return Utils.CriaCSV(tabela, 0);
        }

        private string GetSQL()
        {

            // The '.dbo.' suffix lets one query, run on the ERP connection, address tables of both
            // databases as database.dbo.table.
            string dbERP = SQL.GetBdName(BdItem.ERP) + ".dbo.";
            string dbProf = SQL.GetBdName(BdItem.Profissionalizante) + ".dbo.";

            // All lookups are left joins, so a student lacking nationality, postal or parent data
            // still gives one row. Missing parent codes become 99999 (999999 for profession) and
            // missing names become 'SEM DADOS'. A postal code 4700 with no CP3 gives '4700-000',
            // and no postal row at all gives '0000-000'. Address line breaks become spaces and
            // semicolons become commas, keeping the field on one line.
            return string.Format(@"
select 
    PK_IdentAluno 'ERPPK_ALUNO', 
    NumeroProcesso 'NR_ALUNO', 
    NOME 'NOME_ALUNO', 
    NFiscal 'NIF_ALUNO', 
    SEXO 'SEXO_ALUNO', 
    CONVERT(datetime, NASCIMENTO, 102) 'DATA_NASC_ALUNO', 
    ID_Nacionalidade 'NATURALIDADE_COD_PAIS_ALUNO', 
    N.Nacionalidade 'NATURALIDADE_NOME_PAIS_ALUNO', 
    REPLACE(REPLACE(REPLACE(RESIDENCIA, CHAR(13), ' '), CHAR(10), ' '), ';', ',') 'MORADA_ALUNO', 
    isnull(CP.Codigo,'0000') +'-' + isnull(cp.CP3, '000') 'MORADA_CPOSTAL_ALUNO', 
    CP.Localidade 'MORADA_CPOSTAL_DESC_ALUNO', 
    '' 'MORADA_COD_PAIS_ALUNO', 
    '' 'MORADA_NOME_PAIS_ALUNO', 
    EMAIL 'MAIL_ALUNO', 
    TELEFONE1 'TELEFONE_ALUNO', 
    SubsidioEntidade 'COD_SEG_SOCIAL', 
    AF.Descricao 'NOME_SEG_SOCIAL', 
    isnull(SubsidioNumero, '') 'NR_SEG_SOCIAL',
    
    isnull(Codigo_Nivel_Mae, 99999) 'COD_FORM_ACADEMICA_MAE', 
    isnull(FAM.FormacaoAcademica, 'SEM DADOS') 'NOME_FORM_ACADEMICA_MAE', 
    isnull(Codigo_Socio_Mae, 999999) 'COD_EMPREGO_MAE', 
    isnull(PFM.Profissao,'SEM DADOS') 'NOME_EMPREGO_MAE', 
    isnull(PCM.CodClasseProf, 99999) 'COD_AREA_PROFISSIONAL_MAE', 
    isnull(PCM.Classe_Profissao, 'SEM DADOS') 'NOME_AREA_PROFISSIONAL_MAE', 
    isnull(ID_SituacaoEmp_Mae, 99999) 'COD_STATUS_EMPREGO_MAE', 
    isnull(SEM.SituacaoEmp, 'SEM DADOS') 'NOME_STATUS_EMPREGO_MAE',

	isnull(Codigo_Nivel_Pai, 99999) 'COD_FORM_ACADEMICA_PAI', 
    isnull(FAP.FormacaoAcademica, 'SEM DADOS') 'NOME_FORM_ACADEMICA_PAI', 
    isnull(Codigo_Socio_Pai, 999999) 'COD_EMPREGO_PAI', 
    isnull(PFP.Profissao,'SEM DADOS') 'NOME_EMPREGO_PAI', 
    isnull(PCP.CodClasseProf, 99999) 'COD_AREA_PROFISSIONAL_PAI', 
    isnull(PCP.Classe_Profissao, 'SEM DADOS') 'NOME_AREA_PROFISSIONAL_PAI', 
    isnull(ID_SituacaoEmp_Pai, 99999) 'COD_STATUS_EMPREGO_PAI', 
    isnull(SEP.SituacaoEmp, 'SEM DADOS') 'NOME_STATUS_EMPREGO_PAI' 
from {1}I_IdentAluno  
    left join {2}Nacionalidade_MISI N ON PK_NacionalidadeMISI = ID_Nacionalidade 
    left join {2}T_CODIGOS_POSTAIS CP ON cp.ID = ID_Codigo_Postal 
    left join {2}TipoAbonoFamilia AF ON AF.PK_TipoAbonoFamilia = SubsidioEntidade 
    
    left join {2}FormacaoAcademica_MISI FAM ON FAM.PK_FormacaoAcademicaMISI  = Codigo_Nivel_Mae 
    left join {2}Profissao_MISI PFM ON PFM.PK_ProfissaoMISI = Codigo_Socio_Mae 
    left join {2}ClasseProfissao_MISI PCM ON PCM.PK_ClasseProfissaoMISI = PFM.Classe_id 
    left join {2}SituacaoEmprego_MISI SEM ON SEM.PK_SituacaoEmpregoMISI = ID_SituacaoEmp_Mae 

	left join {2}FormacaoAcademica_MISI FAP ON FAP.PK_FormacaoAcademicaMISI  = Codigo_Nivel_Pai 
    left join {2}Profissao_MISI PFP ON PFP.PK_ProfissaoMISI = Codigo_Socio_Pai 
    left join {2}ClasseProfissao_MISI PCP ON PCP.PK_ClasseProfissaoMISI = PFP.Classe_id 
    left join {2}SituacaoEmprego_MISI SEP ON SEP.PK_SituacaoEmpregoMISI = ID_SituacaoEmp_Pai 

where PK_IdentAluno in {0}", this.strIds, dbERP, dbProf);

        }


    }
}
