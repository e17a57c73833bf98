using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace selneLor.Exportar
{
    /// <summary>
    /// Exemplo de quem chama a biblioteca: corre todas as exportações de um ano letivo e grava
    /// cada resultado num ficheiro CSV.
    /// Uso: Exportar ANO [PASTA]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            int anoLetivo = int.Parse(args[0]);
            string pasta = args.Length > 1 ? args[1] : Directory.GetCurrentDirectory();

            MatriculasRegular matriculasRegular = new MatriculasRegular();
            MatriculasProfissional matriculasProfissional = new MatriculasProfissional();
            Grava(pasta, nameof(MatriculasRegular), matriculasRegular.GetCSV(anoLetivo));
            Grava(pasta, nameof(MatriculasProfissional), matriculasProfissional.GetCSV(anoLetivo));

            List<int> lPkAlunos = matriculasRegular.lPkAlunos.Concat(matriculasProfissional.lPkAlunos).Distinct().ToList();
            Grava(pasta, nameof(Alunos), new Alunos(lPkAlunos).GetCVS());
            Grava(pasta, nameof(Professores), new Professores().GetCSV());
            Grava(pasta, nameof(AssiduidadeRelativaRegular), new AssiduidadeRelativaRegular().GetCSV(anoLetivo));
            Grava(pasta, nameof(AssiduidadeRelativaProfissional), new AssiduidadeRelativaProfissional().GetCSV(anoLetivo));
            Grava(pasta, nameof(ClassificacoesProfissional), new ClassificacoesProfissional().GetCSV(anoLetivo));
        }

        static void Grava(string pasta, string nome, List<string> linhas)
        {
            Grava(pasta, nome, linhas == null ? null : string.Concat(linhas.Select(linha => linha + Environment.NewLine)));
        }

        /// <summary>
        /// Grava o texto em NOME_yyyyMMddHHmmss.csv, um ficheiro vazio quando não há texto, e
        /// escreve o nome do ficheiro e o número de linhas.
        /// </summary>
        static void Grava(string pasta, string nome, string texto)
        {
            string ficheiro = Path.Combine(pasta, nome + "_" + Utils.DaDataParaFicheiro() + ".csv");
            File.WriteAllText(ficheiro, texto ?? "");
            Console.WriteLine("{0}: {1} linhas", ficheiro, (texto ?? "").Count(c => c == '\n'));
        }
    }
}
