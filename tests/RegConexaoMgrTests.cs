/*
 * Writes connection records to .cnx files under DirSistema with GravaRegistros, then reads them
 * back with BuscaRegistros, which returns only the active records. Every test uses a fresh folder
 * under the temp path. The tests check that fixed-width text fields are cut to length, that long
 * lists spread over numbered files, that records are read from a 7.7 file of 480-byte records, and
 * that both calls raise error 665 when DirSistema is missing.
 */
using System;
using System.IO;
using System.Linq;
using CRCfgMgr80;
using Microsoft.VisualBasic;
using Xunit;

// The .cnx files are read and written through VB file numbers, which callers share; the tests
// that use them stay in this one class, so that they do not run side by side.
public class RegConexaoMgrTests
{
	private static string NovaPasta()
	{
		return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
	}

	private static CRRegConexaoMgr Gerenciador(string pasta)
	{
		// The only state a manager gets here is DirSistema, so separate managers made for the same
		// folder see the same files.
		return new CRRegConexaoMgr { DirSistema = pasta };
	}

	private static void Grava(string pasta, params CRRegConexao[] registros)
	{
		// GravaRegistros takes a VB Collection by ref, and the helper requires it to return true.
		Collection lista = new Collection();
		foreach (CRRegConexao registro in registros)
		{
			lista.Add(registro);
		}
		Assert.True(Gerenciador(pasta).GravaRegistros(ref lista));
	}

	private static CRRegConexao[] Busca(string pasta, bool versao77 = false)
	{
		// BuscaRegistros returns an untyped collection, so its items are cast. versao77 true reads
		// HSeg77.cnx in place of the current file.
		return Gerenciador(pasta).BuscaRegistros(versao77).Cast<CRRegConexao>().ToArray();
	}

	[Fact]
	public void GravaEBuscaDevolvemCadaRegistroAtivoComSeusCampos()
	{
		string pasta = NovaPasta();
		// 128 characters fills PathBD exactly; the later write of caminho + "xy" comes back as
		// caminho alone.
		string caminho = new string('c', 128);
		// The inactive record is written, but Busca skips it, so the three active records come
		// back in the order they were written.
		Grava(pasta,
			new CRRegConexao { Ativo = true, Metodo = 1, TipoBD = 0, FonteDados = "Local", UserID = "ana", UserPWD = "segredo", Trusted = true, DSNDefault = 1, PathBD = caminho },
			new CRRegConexao { Ativo = false, TipoBD = 0, FonteDados = "Inativo" },
			new CRRegConexao { Ativo = true, TipoBD = 1, FonteDados = "Ole", OleDBNET = 1 },
			new CRRegConexao { Ativo = true, TipoBD = 2, FonteDados = "Servidor", PersistSecInfo = 1, UseSPAppRole = 1, Servidor = "srv01", Trusted = true });

		CRRegConexao[] lidos = Busca(pasta);

		Assert.Equal(new[] { "Local", "Ole", "Servidor" }, lidos.Select(r => r.FonteDados));
		Assert.All(lidos, r => Assert.True(r.Ativo));
		CRRegConexao local = lidos[0];
		Assert.Equal(new object[] { (short)1, (short)0, "ana", "segredo", true, (short)1, caminho },
			new object[] { local.Metodo, local.TipoBD, local.UserID, local.UserPWD, local.Trusted, local.DSNDefault, local.PathBD });
		// The Ole record never set Trusted or PathBD, so it reads back false and an empty string.
		Assert.Equal(new object[] { (short)1, false, "" }, new object[] { lidos[1].OleDBNET, lidos[1].Trusted, lidos[1].PathBD });
		CRRegConexao servidor = lidos[2];
		Assert.Equal(new object[] { (short)1, (short)1, "srv01", true, "" },
			new object[] { servidor.PersistSecInfo, servidor.UseSPAppRole, servidor.Servidor, servidor.Trusted, servidor.PathBD });

		// A text longer than its field is cut to the field's width and leaves the next fields alone.
		Grava(pasta, new CRRegConexao { Ativo = true, TipoBD = 0, FonteDados = new string('f', 30), UserID = "ana", PathBD = caminho + "xy", Trusted = true });
		// This write of a single record replaces the earlier four, so index 0 is the long record.
		// The 30 'f' characters come back as 25, and UserID, PathBD and Trusted are unaffected.
		CRRegConexao longo = Busca(pasta)[0];
		Assert.Equal(new object[] { new string('f', 25), "ana", caminho, true }, new object[] { longo.FonteDados, longo.UserID, longo.PathBD, longo.Trusted });
	}

	[Fact]
	public void MaisDeCinquentaRegistrosSeEspalhamPorVariosArquivos()
	{
		string pasta = NovaPasta();
		// i % 50 == 0 makes records 50 and 100 inactive. The 120 records still need three files,
		// and the 118 active ones read back in order.
		CRRegConexao[] registros = Enumerable.Range(1, 120)
			.Select(i => new CRRegConexao { Ativo = i % 50 != 0, TipoBD = 1, FonteDados = "DSN" + i })
			.ToArray();
		Grava(pasta, registros);

		Assert.Equal(new[] { "HSeg80.cnx", "HSeg801.cnx", "HSeg802.cnx" },
			Directory.GetFiles(pasta).Select(Path.GetFileName).OrderBy(n => n.Length).ThenBy(n => n));
		Assert.Equal(registros.Where(r => r.Ativo).Select(r => r.FonteDados), Busca(pasta).Select(r => r.FonteDados));

		// A shorter list leaves no numbered file of the longer one behind.
		Grava(pasta, registros[0]);
		// Writing one record deletes HSeg801.cnx and HSeg802.cnx.
		Assert.Equal(new[] { "HSeg80.cnx" }, Directory.GetFiles(pasta).Select(Path.GetFileName));
		Assert.Equal(new[] { "DSN1" }, Busca(pasta).Select(r => r.FonteDados));
	}

	[Fact]
	public void BuscaLeArquivoDaVersao77ComRegistrosDe480Bytes()
	{
		string pasta = NovaPasta();
		CRRegConexao[] registros = Enumerable.Range(0, 3)
			.Select(i => new CRRegConexao { Ativo = true, TipoBD = 0, FonteDados = "DSN" + i, PathBD = @"C:\dados" + i, Trusted = i == 1, DSNDefault = (short)(i == 2 ? 1 : 0) })
			.ToArray();
		Grava(pasta, registros);
		// The 7.7 file is built from the 8.0 file: the first 480 of each 600 bytes are copied,
		// then Trusted and DSNDefault are set as a low byte followed by a zero byte. For example,
		// record 1 starts at 480, so its Trusted byte is at 900.
		byte[] novo = File.ReadAllBytes(Path.Combine(pasta, "HSeg80.cnx"));
		byte[] antigo = new byte[480 * registros.Length];
		for (int i = 0; i < registros.Length; i++)
		{
			Array.Copy(novo, 600 * i, antigo, 480 * i, 480);
			antigo[480 * i + 420] = (byte)(registros[i].Trusted ? 1 : 0);
			antigo[480 * i + 421] = 0;
			antigo[480 * i + 478] = (byte)registros[i].DSNDefault;
			antigo[480 * i + 479] = 0;
		}
		File.WriteAllBytes(Path.Combine(pasta, "HSeg77.cnx"), antigo);

		// true selects HSeg77.cnx, so FonteDados, PathBD, Trusted and DSNDefault must survive the
		// 480-byte layout.
		CRRegConexao[] lidos = Busca(pasta, true);

		Assert.Equal(registros.Select(r => new object[] { r.FonteDados, r.PathBD, r.Trusted, r.DSNDefault }),
			lidos.Select(r => new object[] { r.FonteDados, r.PathBD, r.Trusted, r.DSNDefault }));
		// A file of one record is shorter than the 600 bytes of the first read.
		File.WriteAllBytes(Path.Combine(pasta, "HSeg77.cnx"), antigo.Take(480).ToArray());
		// A single 480-byte record must still come back as one record.
		Assert.Equal(new[] { "DSN0" }, Busca(pasta, true).Select(r => r.FonteDados));
	}

	[Fact]
	public void SemDirSistemaAmbasAsChamadasLevantamErro665()
	{
		// The collection exists only to fill the ref parameter and is never written.
		Collection lista = new Collection();
		Assert.ThrowsAny<Exception>(() => new CRRegConexaoMgr().BuscaRegistros());
		Assert.Equal(665, Information.Err().Number);
		// Err is cleared so the second 665 comes from GravaRegistros and not from the
		// BuscaRegistros call before it.
		Information.Err().Clear();
		Assert.ThrowsAny<Exception>(() => new CRRegConexaoMgr().GravaRegistros(ref lista));
		Assert.Equal(665, Information.Err().Number);
	}
}
