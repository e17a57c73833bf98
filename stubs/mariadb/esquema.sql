-- Stand-in for the school-management system's SQL Server databases, on MariaDB: each database
-- named as SQL.GetBdName names it, with just the tables and columns that selneLor's queries read.
-- Loaded by stubs/mariadb/start; running it again keeps the rows already there.

CREATE DATABASE IF NOT EXISTS ERP;
CREATE TABLE IF NOT EXISTS ERP.I_IdentAluno (PK_IdentAluno INT, NumeroProcesso INT, NOME VARCHAR(100), NFiscal VARCHAR(9), SEXO VARCHAR(1), NASCIMENTO DATETIME, ID_Nacionalidade INT, RESIDENCIA VARCHAR(200), ID_Codigo_Postal INT, EMAIL VARCHAR(100), TELEFONE1 VARCHAR(20), SubsidioEntidade INT, SubsidioNumero VARCHAR(20), Codigo_Nivel_Mae INT, Codigo_Socio_Mae INT, ID_SituacaoEmp_Mae INT, Codigo_Nivel_Pai INT, Codigo_Socio_Pai INT, ID_SituacaoEmp_Pai INT);
CREATE TABLE IF NOT EXISTS ERP.D_AnoLectivo (Ano INT, P1DataFim DATETIME, P2DataInicio DATETIME, P2DataFim DATETIME, P3DataInicio DATETIME, P3DataFim DATETIME);

CREATE DATABASE IF NOT EXISTS Profissionalizante;
CREATE TABLE IF NOT EXISTS Profissionalizante.Nacionalidade_MISI (PK_NacionalidadeMISI INT, Nacionalidade VARCHAR(100));
CREATE TABLE IF NOT EXISTS Profissionalizante.T_CODIGOS_POSTAIS (ID INT, Codigo VARCHAR(4), CP3 VARCHAR(3), Localidade VARCHAR(100));
CREATE TABLE IF NOT EXISTS Profissionalizante.TipoAbonoFamilia (PK_TipoAbonoFamilia INT, Descricao VARCHAR(100));
CREATE TABLE IF NOT EXISTS Profissionalizante.FormacaoAcademica_MISI (PK_FormacaoAcademicaMISI INT, FormacaoAcademica VARCHAR(100));
CREATE TABLE IF NOT EXISTS Profissionalizante.Profissao_MISI (PK_ProfissaoMISI INT, Profissao VARCHAR(100), Classe_id INT);
CREATE TABLE IF NOT EXISTS Profissionalizante.ClasseProfissao_MISI (PK_ClasseProfissaoMISI INT, CodClasseProf INT, Classe_Profissao VARCHAR(100));
CREATE TABLE IF NOT EXISTS Profissionalizante.SituacaoEmprego_MISI (PK_SituacaoEmpregoMISI INT, SituacaoEmp VARCHAR(100));

CREATE DATABASE IF NOT EXISTS RegularEnv;
CREATE TABLE IF NOT EXISTS RegularEnv.M_Matricula (PK_Matricula INT, FK_Aluno INT, FK_Turma INT, FK_SituacaoDaMatricula INT, FK_AnoNaTurma INT, fk_nivel INT, DataSituacaoDaMatricula DATETIME, DataMatricula DATETIME, TransitaExtenso VARCHAR(50), EscalaoAse VARCHAR(10), AlunoComEnsinoArticulado INT, TemComputador INT, TemInternet INT, UsaTransporte INT, AutorizaSairLivre INT, AutorizaSairAlmoco INT, AutorizaSairTempo INT, FK_EncarregadoEducacao INT, AlunoComNEE INT, CEI INT, NumeroOrdemTurma INT);
CREATE TABLE IF NOT EXISTS RegularEnv.M_Turma (PK_Turma INT, AnoLectivo INT, Designacao VARCHAR(50), FK_Escola INT);
CREATE TABLE IF NOT EXISTS RegularEnv.M_LinhaMatricula (FK_Matricula INT, FK_OfertaTurno INT);
CREATE TABLE IF NOT EXISTS RegularEnv.M_OfertaTurno (PK_OfertaTurno INT, FK_OfertaCurricular INT);
CREATE TABLE IF NOT EXISTS RegularEnv.M_OfertaCurricular (PK_OfertaCurricular INT, FK_MatrizCurricular INT);
CREATE TABLE IF NOT EXISTS RegularEnv.C_MatrizCurricular (PK_MatrizCurricular INT, FK_Curso INT);
CREATE TABLE IF NOT EXISTS RegularEnv.C_Curso (PK_Curso INT, Nome VARCHAR(100), DecretoLei VARCHAR(50));
CREATE TABLE IF NOT EXISTS RegularEnv.M_AvaliacaoMatriculaTurma (FK_Matricula INT, FK_Turma INT, FK_AvaliacaoMatricula INT);
CREATE TABLE IF NOT EXISTS RegularEnv.D_AvaliacaoMatricula (PK_AvaliacaoMatricula INT, Avaliacao VARCHAR(50));

CREATE DATABASE IF NOT EXISTS Arral;
CREATE TABLE IF NOT EXISTS Arral.SituacaoMatricula (PK_SituacaoMatricula INT, Abreviatura VARCHAR(10), Descricao VARCHAR(100));
CREATE TABLE IF NOT EXISTS Arral.Escolas_MISI (Cod_Escola INT, Nome VARCHAR(100), Agrup_ID INT);
CREATE TABLE IF NOT EXISTS Arral.Agrupamentos_MISI (Cod_Agrupamento INT, Nome_Agrupamento VARCHAR(100));

CREATE DATABASE IF NOT EXISTS Ident;
CREATE TABLE IF NOT EXISTS Ident.I_IdentAluno (PK_IdentAluno INT, NElementosAgregado INT);
CREATE TABLE IF NOT EXISTS Ident.D_EscolasAgrupamento (PK_EscolaAgrupamento INT, CodigoEscolaMISI INT, CodigoEscola INT, NomeEscola VARCHAR(100));
CREATE TABLE IF NOT EXISTS Ident.D_ESCOLA (CodigoEscola INT, NomeEscola VARCHAR(100));
CREATE TABLE IF NOT EXISTS Ident.D_NomeAnoEscolar (PK_NomeAnoEscolar INT, Designacao VARCHAR(50), NomeAbreviadoParaTurma VARCHAR(20), NomeExtensoParaTurma VARCHAR(100), FK_NivelEnsino INT);
CREATE TABLE IF NOT EXISTS Ident.D_Professor (PK_Professor INT, Nome VARCHAR(100), NumeroContribuinte VARCHAR(9), EMAIL VARCHAR(100), Telefone VARCHAR(20));

CREATE DATABASE IF NOT EXISTS ProfissionalEnv;
CREATE TABLE IF NOT EXISTS ProfissionalEnv.M_Matricula (PK_Matricula INT, FK_Aluno INT, FK_SituacaoMatricula INT, DataMatricula DATETIME, EscalaoAse VARCHAR(10), TemComputador INT, TemInternet INT, UsaTransporte INT, AutorizaSairLivre INT, AutorizaSairAlmoco INT, AutorizaSairTempo INT, EncarregadoEducacao INT, AlunoComNEE INT, AlunoCEI INT, NumeroOrdemTurma INT);
CREATE TABLE IF NOT EXISTS ProfissionalEnv.M_LinhaMatricula (FK_Matricula INT, FK_OfertaTurno INT);
CREATE TABLE IF NOT EXISTS ProfissionalEnv.M_OfertaTurno (PK_OfertaTurno INT, FK_OfertaCurricular INT);
CREATE TABLE IF NOT EXISTS ProfissionalEnv.M_OfertaCurricular (PK_OfertaCurricular INT, FK_Turma INT, FK_DistribuicaoCurricular INT);
CREATE TABLE IF NOT EXISTS ProfissionalEnv.M_Turma (PK_Turma INT, AnoLectivo INT, Designacao VARCHAR(50), FK_Ano INT, FK_EscolaAgrupamento INT);
CREATE TABLE IF NOT EXISTS ProfissionalEnv.C_DistribuicaoCurricular (PK_DistribuicaoCurricular INT, FK_MatrizCurricular INT);
CREATE TABLE IF NOT EXISTS ProfissionalEnv.C_MatrizCurricular (PK_MatrizCurricular INT, FK_Curso INT);
CREATE TABLE IF NOT EXISTS ProfissionalEnv.C_Curso (PK_Curso INT, Nome VARCHAR(100), FK_NivelEnsino INT);
CREATE TABLE IF NOT EXISTS ProfissionalEnv.D_SituacaoMatricula (PK_SituacaoMatricula INT, Abreviatura VARCHAR(10), Descricao VARCHAR(100));
CREATE TABLE IF NOT EXISTS ProfissionalEnv.D_NomeAnoEscolar (PK_NomeAnoEscolar INT, Designacao VARCHAR(50), FK_NivelEnsino INT);

CREATE DATABASE IF NOT EXISTS Ensino_Regular;
CREATE TABLE IF NOT EXISTS Ensino_Regular.M_Matricula (PK_Matricula INT, FK_Aluno INT, FK_Turma INT);
CREATE TABLE IF NOT EXISTS Ensino_Regular.M_LinhaMatricula (FK_Matricula INT, FK_OfertaTurno INT);
CREATE TABLE IF NOT EXISTS Ensino_Regular.M_OfertaTurno (PK_OfertaTurno INT, FK_OfertaCurricular INT, Numero INT);
CREATE TABLE IF NOT EXISTS Ensino_Regular.M_OfertaCurricular (PK_OfertaCurricular INT, FK_MatrizCurricular INT, FK_Turma INT);
CREATE TABLE IF NOT EXISTS Ensino_Regular.C_MatrizCurricular (PK_MatrizCurricular INT, FK_Disciplina INT);
CREATE TABLE IF NOT EXISTS Ensino_Regular.M_Turma (PK_Turma INT, AnoLectivo INT);
CREATE TABLE IF NOT EXISTS Ensino_Regular.P_ProfessorSumario (PK_ProfessorSumario INT, FK_OfertaTurno INT, FK_Turma INT, FK_Disciplina INT, DataSumario DATETIME);

CREATE DATABASE IF NOT EXISTS FCT_Profissionalizante;
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.M_Matricula (PK_Matricula INT, FK_Aluno INT);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.M_LinhaMatricula (PK_LinhaMatricula INT, FK_Matricula INT, FK_OfertaTurno INT, ClassificacaoFinal INT);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.M_LinhaMatriculaModulo (FK_LinhaMatricula INT, DataNota DATETIME);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.M_OfertaTurno (PK_OfertaTurno INT, FK_OfertaCurricular INT, Numero INT);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.M_ProfessorTurno (FK_OfertaTurno INT, FK_Professor INT);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.M_OfertaCurricular (PK_OfertaCurricular INT, FK_DistribuicaoCurricular INT, FK_Turma INT);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.C_DistribuicaoCurricular (PK_DistribuicaoCurricular INT, FK_MatrizCurricular INT);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.C_MatrizCurricular (PK_MatrizCurricular INT, FK_Disciplina INT);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.C_Disciplina (PK_Disciplina INT, NomeExtenso VARCHAR(100));
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.M_Turma (PK_Turma INT, AnoLectivo INT);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.P_ProfessorSumario (PK_ProfessorSumario INT, FK_OfertaTurno INT, FK_Turma INT, FK_Disciplina INT, DataSumario DATETIME);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.D_AnoLectivo (Ano INT, P1DataFim DATETIME, P2DataInicio DATETIME, P2DataFim DATETIME, P3DataInicio DATETIME, P3DataFim DATETIME);
CREATE TABLE IF NOT EXISTS FCT_Profissionalizante.M_Habilitacao (PK_Habilitacao INT, FK_Matricula INT, pap INT, fct INT, MediaCurso INT, DataCartaCurso DATETIME, AnoLectivoConclusao INT);

CREATE DATABASE IF NOT EXISTS Pessoal;
CREATE TABLE IF NOT EXISTS Pessoal.Pessoal (PK_Pessoal INT, CF VARCHAR(9), Sexo VARCHAR(1), DATA_NAS DATETIME, MORADA VARCHAR(200), ID_CodPostal INT, Vinculo INT, DATAINIC DATETIME, ID_Categoria INT);
CREATE TABLE IF NOT EXISTS Pessoal.T_CODIGOS_POSTAIS (PK_CodigoPostal INT, Codigo VARCHAR(4), CP3 VARCHAR(3), Localidade VARCHAR(100));
CREATE TABLE IF NOT EXISTS Pessoal.ME_Acessos (PK_MEAcessos INT, VinculoContinente VARCHAR(100));
CREATE TABLE IF NOT EXISTS Pessoal.CategoriaProfissional (PK_CategoriaProfissional INT, CATEGORIA VARCHAR(100));
CREATE TABLE IF NOT EXISTS Pessoal.PessoalHabilitacoes (FK_Pessoal INT, Habilitacao INT);
CREATE TABLE IF NOT EXISTS Pessoal.ME_FormacaoAcademica (PK_FormacaoAcademica INT, FormacaoAcademica VARCHAR(100));
