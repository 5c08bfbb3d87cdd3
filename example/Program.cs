// Example: Example.exe <version> <folder> [data source name]
// Prints the version's settings, adds a connection record when a data source name is given,
// and lists the connection records of the folder.
using System;
using CRCfgMgr80;
using Microsoft.VisualBasic;

class Program
{
	static void Main(string[] args)
	{
		using (CRGerenciadorConfiguracao gerenciador = new CRGerenciadorConfiguracao())
		{
			CRCfgAplicativo aplicativo = gerenciador.CR_CarregaCfgAplicativo(args[0]);
			CRCfgConexao conexao = gerenciador.CR_CarregaCfgConexao(args[0]);
			Console.WriteLine("DirSistema={0} DirTemp={1} TipoPessoaDefault={2} ConfirmaFechamModulo={3} MostraTituloToolbar={4}",
				aplicativo.CR_DirSistema, aplicativo.CR_DirTemp, aplicativo.CR_TipoPessoaDefault, aplicativo.CR_ConfEncerraModulo, aplicativo.CR_MostraTituloToolbar);
			Console.WriteLine("ReportPreview: Topo={0} LadoEsq={1} Largura={2} Altura={3}",
				aplicativo.CR_RPTopo, aplicativo.CR_RPLadoEsq, aplicativo.CR_RPLargura, aplicativo.CR_RPAltura);
			Console.WriteLine("DefaultUserID={0} DSNRelatorios={1}", conexao.CR_DefaultUserID, conexao.CR_DSNRelatorios);

			CRRegConexaoMgr registros = new CRRegConexaoMgr();
			registros.DirSistema = args[1];
			Collection lista = registros.BuscaRegistros();
			if (args.Length > 2)
			{
				// A new record's TipoBD is -1 (not chosen yet), which a record file cannot hold.
				lista.Add(new CRRegConexao { Ativo = true, FonteDados = args[2], TipoBD = 2 });
				registros.GravaRegistros(ref lista);
			}
			foreach (CRRegConexao registro in registros.BuscaRegistros())
			{
				Console.WriteLine("Registro: {0} (TipoBD {1})", registro.FonteDados, registro.TipoBD);
			}
		}
	}
}
