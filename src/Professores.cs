/*
 * Builds the teacher CSV, choosing its source when the object is constructed. If the Pessoal
 * database answers, teacher rows are joined with staff records, and each teacher's highest
 * academic qualification is filled in from the qualifications table. Otherwise only D_Professor in
 * the identity database is read, and the staff columns stay empty. Both queries end with
 * PK_Pessoal, which Utils.CriaCSV(dt, 1) drops, so both sources give the same 23 CSV columns.
 * Qualifications are ranked by the static groups at the end, in the order CalculaHabilitacao
 * checks them.
 */
using InovarMais.Core;
using InovarMais.Core.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace selneLor
{
    public class Professores
    {
        /// <summary>
        /// Database prefixes ending in .dbo., computed once in the constructor.
        /// </summary>
        string dbPessoal, dbIdent;
        /// <summary>
        /// False when CanConnectTo returns false or throws; it is set only in the constructor, so a
        /// database that becomes reachable later is not used by this instance.
        /// </summary>
        bool temPessoal = false;

        public Professores()
        {
            dbIdent = SQL.GetBdName(BdItem.Ident) + ".dbo.";
            dbPessoal = SQL.GetBdName(BdItem.Pessoal) + ".dbo.";

            try{
                temPessoal = SQL.CanConnectTo(BdItem.Pessoal);
            }catch(Exception){
            }
         }

        public string GetCSV()
        {
            System.Data.DataTable dt;

            if (temPessoal)
            {
                dt = SQL.Q(BdItem.Pessoal, GetSQLDadosDocente());
                // Loads every staff qualification once; each teacher's rows are then filtered in
                // memory.
                System.Data.DataTable dt_hab = SQL.Q(BdItem.Pessoal, GetSQLDadosDocenteHabilitacoes());

                // These columns come from '' literals in the query; unlocking and widening them
                // lets the longest description and codes such as '24' be written.
                dt.Columns["COD_FORM_ACADEMICA_PROF"].ReadOnly = false;
                dt.Columns["COD_FORM_ACADEMICA_PROF"].MaxLength = 6;
                dt.Columns["NOME_FORM_ACADEMICA_PROF"].ReadOnly = false;
                dt.Columns["NOME_FORM_ACADEMICA_PROF"].MaxLength = 100;

                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    var pk = dr["PK_Pessoal"];
                    // PK_Pessoal is an integer key, giving a filter such as 'FK_Pessoal = 17';
                    // teachers with no match keep empty qualification columns.
                    var rowsHabilitacoes = dt_hab.Select("FK_Pessoal = " + pk);

                    if (rowsHabilitacoes.Length > 0)
                    {
                        var hab = CalculaHabilitacao(dr, rowsHabilitacoes);
                        dr["COD_FORM_ACADEMICA_PROF"] = hab.Item1;
                        dr["NOME_FORM_ACADEMICA_PROF"] = hab.Item2;
                    }
                }
            }
            else
            {
                // Without Pessoal, only name, NIF, email and phone carry data.
                dt = SQL.Q(BdItem.Ident, GetSQLDadosDocenteSemPessoal());
            }

            // The 1 drops the trailing PK_Pessoal column, which is needed only to match
            // qualifications.
            return Utils.CriaCSV(dt, 1);
        }

        /// <summary>
        /// Returns the first group that the person's codes hit, in a fixed priority: codes {2, 15}
        /// give ('4', 'Mestrado'), not Bacharelato. Licenciatura is checked before Bacharelato,
        /// although its reported code is lower.
        /// </summary>
        Tuple<string, string> CalculaHabilitacao(System.Data.DataRow linhaPessoal, System.Data.DataRow[] hab)
        {
            List<int> lst = hab.Select(row => row.Field<int>("Habilitacao")).ToList();

            Tuple<string, string> res = TemHabilitacao(lst, Doutoramento, "5", "Doutoramento");
            if (res != null) return res;

            res = TemHabilitacao(lst, Mestrado, "4", "Mestrado");
            if (res != null) return res;

            res = TemHabilitacao(lst, Pos, "3", "Pós graducação");
            if (res != null) return res;

            res = TemHabilitacao(lst, Licenciatura, "1", "Licenciatura");
            if (res != null) return res;

            res = TemHabilitacao(lst, Bacharelato, "2", "Bacharelato");
            if (res != null) return res;
            
            //Uma vez que não existiu nenhuma das habilitações acima, criar a partir de agora as tuplas de acordo com os diferentes itens da habilitação
            if (lst.Contains(6))
            {
                return Tuple.Create<string, string>("6", "Diploma de Estudos Superiores Especializados");
            }
            if (lst.Contains(7))
            {
                return Tuple.Create<string, string>("7", "Magistério Primário/Educadores de Infância");
            }
            if (lst.Contains(8))
            {
                return Tuple.Create<string, string>("8", "Secundário");
            }
            if (lst.Contains(9))
            {
                return Tuple.Create<string, string>("9", "Básico (3º ciclo)");
            }
            if (lst.Contains(10))
            {
                return Tuple.Create<string, string>("10", "Básico (2º ciclo)");
            }
            if (lst.Contains(11))
            {
                return Tuple.Create<string, string>("11", " Básico (1º ciclo)");
            }
            if (lst.Contains(13))
            {
                return Tuple.Create<string, string>("13", "Sem Habilitação");
            }
            if (lst.Contains(23))
            {
                return Tuple.Create<string, string>("23", "Outros + Formação Complementar");
            }
            if (lst.Contains(24))
            {
                return Tuple.Create<string, string>("24", "Curso de Estudos Superiores Especializados");
            }
            if (lst.Contains(25))
            {
                return Tuple.Create<string, string>("25", "Curso de Promotora em Educação de Infância");
            }

            // Reached when none of the codes matches, e.g. only 12 or an unlisted code.
            return Tuple.Create<string, string>("12", "Outra");
        }

        /// <summary>
        /// Returns the code and description pair when at least one code is shared with the group;
        /// otherwise returns null so the caller tries the next group.
        /// </summary>
        static Tuple<string, string> TemHabilitacao(List<int> lhab, List<int> lstCodigos, string codHab, string descrHab)
        {
            var itemsInCommon = lhab.Intersect(lstCodigos);

            if (itemsInCommon == null || itemsInCommon.Count() == 0)
            {
                return null;
            }

            return Tuple.Create<string, string>(codHab, descrHab);
        }

        /// <summary>
        /// Inner joins keep only teachers whose NumeroContribuinte matches a Pessoal CF and who
        /// have a postal code, vínculo and category; any other teacher is left out of the export. A
        /// missing CP3 gives a postal code like '4700-000'.
        /// </summary>
        string GetSQLDadosDocente()
        {
            string sql =
                @"
select 
    PK_Professor 'ERPPK_PROF', DP.Nome 'NOME_PROF', DP.NumeroContribuinte 'NIF_PROF', 
    P.Sexo 'SEXO_PROF', CONVERT(datetime, P.DATA_NAS, 102) 'DATA_NASC_PROF', '' 'NATURALIDADE_COD_PAIS_PROF', 
    '' 'NATURALIDADE_NOME_PAIS_PROF', P.MORADA 'MORADA_PROF', CP.Codigo + '-' + ISNULL(CP.CP3, '000')  'MORADA_CPOSTAL_PROF', 
    CP.Localidade 'MORADA_CPOSTAL_DESC_PROF', '' 'MORADA_COD_PAIS_PROF', '' 'MORADA_NOME_PAIS_PROF', 
    DP.EMAIL 'MAIL_PROF', DP.Telefone 'TELEFONE_PROF', '' 'COD_FORM_ACADEMICA_PROF', 
    '' 'NOME_FORM_ACADEMICA_PROF', '' 'COD_AREA_PROFISSIONAL_PROF', '' 'NOME_AREA_PROFISSIONAL_PROF', 
    AC.PK_MEAcessos 'COD_VINCULO_PROF', AC.VinculoContinente 'NOME_VINCULO_PROF', P.DATAINIC 'DATA_INICIO_VINCULO_PROF', 
    ID_Categoria 'COD_STATUS_VINCULO_PROF', CPP.CATEGORIA 'NOME_STATUS_VINCULO_PROF', P.PK_Pessoal
from {0}D_Professor DP 
    join {1}Pessoal P ON P.CF = NumeroContribuinte 
    join {1}T_CODIGOS_POSTAIS CP ON CP.PK_CodigoPostal = P.ID_CodPostal 
    join {1}ME_Acessos AC ON AC.PK_MEAcessos = Vinculo 
    join {1}CategoriaProfissional CPP ON CPP.PK_CategoriaProfissional = ID_Categoria ";

            return string.Format(sql, dbIdent, dbPessoal);
        }

        /// <summary>
        /// Mirrors GetSQLDadosDocente column for column, so the CSV layout does not depend on which
        /// source is used.
        /// </summary>
        string GetSQLDadosDocenteSemPessoal()
        {
            string sql =
                @"
select  
    PK_Professor 'ERPPK_PROF', DP.Nome 'NOME_PROF', DP.NumeroContribuinte 'NIF_PROF',  
    '' 'SEXO_PROF', '' 'DATA_NASC_PROF', '' 'NATURALIDADE_COD_PAIS_PROF',  
    '' 'NATURALIDADE_NOME_PAIS_PROF', '' 'MORADA_PROF', ''  'MORADA_CPOSTAL_PROF', 
    '' 'MORADA_CPOSTAL_DESC_PROF', '' 'MORADA_COD_PAIS_PROF', '' 'MORADA_NOME_PAIS_PROF', 
    DP.EMAIL 'MAIL_PROF', DP.Telefone 'TELEFONE_PROF', '' 'COD_FORM_ACADEMICA_PROF', 
    '' 'NOME_FORM_ACADEMICA_PROF', '' 'COD_AREA_PROFISSIONAL_PROF', '' 'NOME_AREA_PROFISSIONAL_PROF', 
    '' 'COD_VINCULO_PROF', '' 'NOME_VINCULO_PROF', '' 'DATA_INICIO_VINCULO_PROF', 
    '' 'COD_STATUS_VINCULO_PROF', '' 'NOME_STATUS_VINCULO_PROF', '' 'PK_Pessoal' 
from {0}D_Professor DP ";

            return string.Format(sql, dbIdent);
        }

        /// <summary>
        /// The inner join drops qualification codes that have no ME_FormacaoAcademica row.
        /// </summary>
        string GetSQLDadosDocenteHabilitacoes()
        {
            string sql =
                @"
select FK_Pessoal, Habilitacao, FA.FormacaoAcademica  
from {0}PessoalHabilitacoes PH 
    join {0}ME_FormacaoAcademica FA on FA.PK_FormacaoAcademica = PH.Habilitacao 
order by FK_Pessoal";

            return string.Format(sql, dbPessoal);
        }

        #region Habilitacoes

        static List<int> Doutoramento = new List<int>() { 5 };

        /// <summary>
        /// Each list holds the raw codes reported under one code, e.g. 14, 15 and 16 all report as
        /// '4' Mestrado.
        /// </summary>
        static List<int> Mestrado = new List<int>() { 4, 14, 15, 16 };

        static List<int> Pos = new List<int>() { 3 };

        static List<int> Licenciatura = new List<int>() { 1, 17, 18, 19 };

        static List<int> Bacharelato = new List<int>() { 2, 20, 21, 22 };

        #endregion
    }

}
