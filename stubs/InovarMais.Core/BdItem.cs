// Stand-in for the core library's BdItem: the databases that selneLor reads. Each item's name is
// also the name of its database on the MariaDB stand-in (stubs/mariadb/esquema.sql).
namespace InovarMais.Core.Shared
{
    /// <summary>
    /// As bases de dados do sistema de gestão escolar.
    /// </summary>
    public enum BdItem
    {
        ERP,
        Profissionalizante,
        FCT_Profissionalizante,
        Ensino_Regular,
        RegularEnv,
        ProfissionalEnv,
        Ident,
        Arral,
        Pessoal
    }
}
