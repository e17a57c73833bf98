// Stand-in for the core library's Nivel and ResultadoMatricula enums: only the values that
// selneLor uses. The descriptions are the result texts that the databases hold.
using System.ComponentModel;

namespace InovarMais.Core
{
    /// <summary>
    /// Níveis de ensino que mudam o cálculo da situação final da matrícula.
    /// </summary>
    public enum Nivel
    {
        II_Ciclo = 2,
        III_Ciclo = 3,
        EFA25 = 25,
        EFA26 = 26
    }

    /// <summary>
    /// Resultados de uma matrícula; a descrição é o texto guardado nas bases de dados.
    /// </summary>
    public enum ResultadoMatricula
    {
        Transita = 1,
        [Description("Não Transita")]
        NaoTransita = 2,
        Aprovado = 3,
        [Description("Não Aprovado")]
        NaoAprovado = 4,
        [Description("N/A")]
        NaoAplicavel = 5,
        Concluiu = 6,
        [Description("Não Concluiu")]
        NaoConcluiu = 7
    }
}
