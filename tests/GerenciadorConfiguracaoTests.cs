/*
 * Loads and saves the connection and application settings through the configuration manager, using
 * registry keys that each test builds under its own version key. A test seeds keys and values with
 * Chave, calls the manager, and reads the result back through the manager or straight from the
 * registry. Failures are checked by catching the exception and then reading the number on VB's Err
 * object.
 */
using System;
using CRCfgMgr80;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Xunit;

// Each test works on a version key of its own, below the registry folder that the test command
// gives in MONO_REGISTRY_PATH, and disposes of its configuration manager at the end.
public class GerenciadorConfiguracaoTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance of the class for each test, so every test gets a fresh manager,
	/// and Dispose releases it afterwards.
	/// </summary>
	private readonly CRGerenciadorConfiguracao mGerenciador = new CRGerenciadorConfiguracao();
	/// <summary>
	/// "T" followed by 32 hex digits with no dashes keeps each test's version key apart from those
	/// of other tests and earlier runs.
	/// </summary>
	private readonly string mVersao = "T" + Guid.NewGuid().ToString("N");

	public void Dispose()
	{
		mGerenciador.Dispose();
	}

	// Creates the key below the version key, with the values given as name, value pairs.
	private RegistryKey Chave(string caminho, params string[] valores)
	{
		// CreateSubKey opens the key when it already exists, so calling Chave again on a path adds
		// or overwrites values. An empty caminho gives the version key itself.
		RegistryKey chave = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Mitadex\" + mVersao + caminho);
		// Values are taken as name and value pairs, so an odd count would index past the end of
		// the array.
		for (int i = 0; i < valores.Length; i += 2)
		{
			chave.SetValue(valores[i], valores[i + 1]);
		}
		return chave;
	}

	[Fact]
	public void SalvaCfgConexaoCriaAChaveECarregaDevolveOQueFoiSalvo()
	{
		// Only the version key is created here. The save call has to create the Conexao subkey
		// itself, and the next assertion reads that subkey directly.
		Chave("");
		mGerenciador.CR_SalvaCfgConexao(mVersao, new CRCfgConexao { CR_DefaultUserID = "ana", CR_DSNRelatorios = "Relats" });

		Assert.Equal("ana", Chave(@"\Conexao").GetValue("DefaultUserID"));
		CRCfgConexao lida = mGerenciador.CR_CarregaCfgConexao(mVersao);
		Assert.Equal(new[] { "ana", "Relats" }, new[] { lida.CR_DefaultUserID, lida.CR_DSNRelatorios });
	}

	[Fact]
	public void VersaoVaziaLevantaErro1014()
	{
		Assert.ThrowsAny<Exception>(() => mGerenciador.CR_CarregaCfgConexao(""));
		// Err is cleared between the two calls, so the second 1014 can only come from
		// CR_CarregaCfgAplicativo.
		Assert.Equal(1014, Information.Err().Number);
		Information.Err().Clear();
		Assert.ThrowsAny<Exception>(() => mGerenciador.CR_CarregaCfgAplicativo(""));
		Assert.Equal(1014, Information.Err().Number);
	}

	[Fact]
	public void CarregaCfgAplicativoCompletaPastasEValoresDoPreview()
	{
		// Expected first load: DirSistema "/sis" gains a trailing backslash, the empty DirTemp
		// takes DirSistema's value, and the empty or absent preview values come back as 10, 70,
		// 650 and 450.
		Chave(@"\Aplicativo", "DirSistema", "/sis", "DirTemp", "");
		Chave(@"\Aplicativo\ReportPreview", "Topo", "");
		CRCfgAplicativo padrao = mGerenciador.CR_CarregaCfgAplicativo(mVersao);
		// Expected second load: "/tmp" becomes "/tmp\", "120abc" is read as "120", the empty
		// Largura falls back to 650, and "5" and "300" are kept.
		Chave(@"\Aplicativo", "DirTemp", "/tmp");
		Chave(@"\Aplicativo\ReportPreview", "Topo", "120abc", "LadoEsq", "5", "Largura", "", "Altura", "300");
		CRCfgAplicativo lido = mGerenciador.CR_CarregaCfgAplicativo(mVersao);

		Assert.Equal(new[] { @"/sis\", @"/sis\", "10", "70", "650", "450" },
			new[] { padrao.CR_DirSistema, padrao.CR_DirTemp, padrao.CR_RPTopo, padrao.CR_RPLadoEsq, padrao.CR_RPLargura, padrao.CR_RPAltura });
		Assert.Equal(new[] { @"/tmp\", "120", "5", "650", "300" },
			new[] { lido.CR_DirTemp, lido.CR_RPTopo, lido.CR_RPLadoEsq, lido.CR_RPLargura, lido.CR_RPAltura });
	}

	[Fact]
	public void CarregaCfgAplicativoSemDirSistemaLevantaErro1012()
	{
		// DirTemp is present but DirSistema is absent, and that absence alone raises 1012.
		Chave(@"\Aplicativo", "DirTemp", "/tmp");
		Assert.ThrowsAny<Exception>(() => mGerenciador.CR_CarregaCfgAplicativo(mVersao));
		Assert.Equal(1012, Information.Err().Number);
	}

	[Fact]
	public void SalvaCfgAplicativoGravaTodosOsValoresECriaReportPreview()
	{
		// Aplicativo exists but ReportPreview does not, so the preview values only read back if
		// the save creates that subkey.
		Chave(@"\Aplicativo");
		CRCfgAplicativo salvo = new CRCfgAplicativo
		{
			CR_DirSistema = @"/sis\", CR_DirTemp = @"/tmp\", CR_TipoPessoaDefault = "F", CR_ConfEncerraModulo = "S", CR_MostraTituloToolbar = "N",
			CR_RPTopo = "1", CR_RPLadoEsq = "2", CR_RPLargura = "3", CR_RPAltura = "4"
		};
		mGerenciador.CR_SalvaCfgAplicativo(mVersao, salvo);
		CRCfgAplicativo lido = mGerenciador.CR_CarregaCfgAplicativo(mVersao);

		Assert.Equal(
			new[] { salvo.CR_DirSistema, salvo.CR_DirTemp, salvo.CR_TipoPessoaDefault, salvo.CR_ConfEncerraModulo, salvo.CR_MostraTituloToolbar, salvo.CR_RPTopo, salvo.CR_RPLadoEsq, salvo.CR_RPLargura, salvo.CR_RPAltura },
			new[] { lido.CR_DirSistema, lido.CR_DirTemp, lido.CR_TipoPessoaDefault, lido.CR_ConfEncerraModulo, lido.CR_MostraTituloToolbar, lido.CR_RPTopo, lido.CR_RPLadoEsq, lido.CR_RPLargura, lido.CR_RPAltura });
	}

	[Fact]
	public void SalvaCfgAplicativoSemAChaveAplicativoNaoMudaNada()
	{
		// With no Aplicativo key, the save must leave the version key without any subkeys.
		Chave("");
		mGerenciador.CR_SalvaCfgAplicativo(mVersao, new CRCfgAplicativo { CR_DirSistema = @"/sis\" });
		Assert.Empty(Chave("").GetSubKeyNames());
	}

	[Fact]
	public void ValorAusenteCarregaVazioESalvaDeVolta()
	{
		// DefaultUserID, TipoPessoaDefault, ConfEncerraModulo and MostraTituloToolbar are never
		// written, so each one loads as an empty string.
		Chave(@"\Conexao", "DSNRelatorios", "Relats");
		Chave(@"\Aplicativo", "DirSistema", "/sis");
		CRCfgConexao conexao = mGerenciador.CR_CarregaCfgConexao(mVersao);
		CRCfgAplicativo aplicativo = mGerenciador.CR_CarregaCfgAplicativo(mVersao);

		Assert.Equal(new[] { "", "", "", "" },
			new[] { conexao.CR_DefaultUserID, aplicativo.CR_TipoPessoaDefault, aplicativo.CR_ConfEncerraModulo, aplicativo.CR_MostraTituloToolbar });
		// Saving the loaded objects back, empty strings included, must complete without throwing,
		// and that is the only thing these two calls check.
		mGerenciador.CR_SalvaCfgConexao(mVersao, conexao);
		mGerenciador.CR_SalvaCfgAplicativo(mVersao, aplicativo);
	}
}
