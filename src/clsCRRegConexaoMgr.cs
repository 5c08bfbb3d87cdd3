/*
 * Stores and loads connection settings (CRRegConexao objects) in binary .cnx files inside the
 * folder set through DirSistema. Each record is a fixed-size byte array in which every value from
 * 0 to 255 takes two bytes: the low nibble first, then the high nibble. Text fields hold a length,
 * then one character code per pair, then random filler up to a fixed width. GravaRegistros builds
 * each record with MontaRegistro and writes up to 50 collection entries per numbered file.
 * BuscaRegistros reads the numbered files back in order until one is missing, decoding each record
 * with GetByte and DesencriptaCampo, and both share mvLista as the single working record buffer.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using VBLibrary;
using static VBLibrary.VB6FileMethods;
using static VBLibrary.VB6Methods;
using static VBLibrary.VB6VariantMethods;

namespace CRCfgMgr80
{
	[ProgId("CRCfgMgr80.CRRegConexaoMgr")]
	[VB6Object("CRCfgMgr80.CRRegConexaoMgr")]
	public partial class CRRegConexaoMgr
	{
		/// <summary>
		/// Prefix naming this class and the failing method in the source text of every raised
		/// error.
		/// </summary>
		private const string ctObj = "CRRegConexaoMgr:";
		/// <summary>
		/// Passed in the help-file position of every Err.Raise in this class.
		/// </summary>
		private const string ctErr = "MITADEX";

		/// <summary>
		/// A current-layout record is 300 two-byte values; C_UBOUND is its last index and C_LIMITE
		/// the last position where a two-byte value can start.
		/// </summary>
		private const short C_NROBYTES = 600;
		private const short C_UBOUND = 599;
		private const short C_LIMITE = 598;
		/// <summary>
		/// Per-file working sizes for BuscaRegistros; they start at the 600-byte constants and
		/// switch to 480 when a file holds the older layout.
		/// </summary>
		private short iC_NROBYTES;
		private short iC_UBOUND;
		private short iC_LIMITE;

		/// <summary>
		/// Shared by the encode and decode helpers; mvListaAux keeps the 600-byte array that
		/// BuscaRegistros allocates for each file.
		/// </summary>
		private byte[] mvLista;
		private byte[] mvListaAux;

		private Microsoft.VisualBasic.Collection mRegistros;
		private string mNomeArq;
		private string mSisPath;

		public CRRegConexaoMgr()
		{
			mRegistros = new Microsoft.VisualBasic.Collection();
			mNomeArq = "";
			mSisPath = "";
		}

		/// <summary>
		/// Must be a non-blank folder before BuscaRegistros or GravaRegistros, which raise error
		/// 665 otherwise and append a trailing backslash when it is missing.
		/// </summary>
		public string DirSistema
		{
			set
			{
				mSisPath = value;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		internal void SetByte(short Arg, short Pos)
		{
			// Error 751 is raised for values outside 0..255, and 750 for positions that leave no
			// room for the second byte. Example: Arg 200 is stored as 8 at Pos and 12 at Pos+1.
			if (Arg < 0 | Arg > 255)
			{
				Information.Err().Raise(751, ctObj + "SetByte", null, ctErr, null);
			}
			else if (Pos < 0 | Pos > C_LIMITE)
			{
				Information.Err().Raise(750, ctObj + "SetByte", null, ctErr, null);
			}
			else
			{
				short parteBaixa = checked((short)(Arg % 16));
				short parteAlta = checked((short)Conversion.Int(Arg / 16d));
				mvLista[Pos] = checked((byte)parteBaixa);
				mvLista[checked(Pos + 1)] = checked((byte)parteAlta);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		internal short GetByte(short Pos)
		{
			short GetByte = default(short);
			// Reverses SetByte by adding the low nibble to sixteen times the high nibble, so
			// stored bytes 8 and 12 give 200.
			if (Pos < 0 | Pos > C_LIMITE)
			{
				Information.Err().Raise(750, ctObj + "GetByte", null, ctErr, null);
				GetByte = 0;
			}
			else
			{
				byte parteBaixa = mvLista[Pos];
				short parteAlta = mvLista[checked(Pos + 1)];
				GetByte = checked((short)(parteBaixa + (parteAlta * 16)));
			}
			return GetByte;
		}
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		internal void EncriptaCampo(string Campo, short Pos, short Tam)
		{
			// A field at Pos is a length pair, then one pair per character code, then random pairs
			// until Tam characters are covered, so it always spans 2 + 2*Tam bytes; with Tam 25 at
			// Pos 4 it ends at byte 55. A character whose code exceeds 255 makes SetByte raise
			// 751.
			string texto = "";
			if (Pos < 0 | Pos > C_LIMITE)
			{
				Information.Err().Raise(750, ctObj + "EncriptaCampo", null, ctErr, null);
			}
			else if (checked((short)(Pos + Tam)) > C_LIMITE)
			{
				Information.Err().Raise(750, ctObj + "EncriptaCampo", null, ctErr, null);
			}
			else
			{
				// A field holds at most Tam characters; a longer text would run into the next field.
				texto = Strings.Left(Campo, Tam);
				short indice;
				short tamanho = checked((short)VBLibrary.VB6Methods.Len6(texto));
				SetByte(tamanho, Pos);
				short valor;
				short posicao = checked((short)(Pos + 2));
				for (indice = 1; indice <= tamanho; indice = checked((short)(indice + 1)))
				{
					valor = checked((short)Strings.Asc(Strings.Mid(texto, indice, 1)));
					SetByte(valor, posicao);
					posicao = checked((short)(posicao + 2));
					VBLibrary.VB6Methods.DoEvents6();
				}
				// Filler values run from 1 to 101 and are never decoded, since DesencriptaCampo
				// stops after the stored length.
				for (indice = checked((short)(tamanho + 1)); indice <= Tam; indice = checked((short)(indice + 1)))
				{
					valor = checked((short)System.Math.Round(100f * VBMath.Rnd() + 1f));
					SetByte(valor, posicao);
					posicao = checked((short)(posicao + 2));
					VBLibrary.VB6Methods.DoEvents6();
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		internal void EncriptaTail(short Pos, short Tam)
		{
			// Writes Tam random pairs from Pos with the same filler as EncriptaCampo, limited to
			// positions up to 524.
			if (Pos < 0 | Pos > 524)
			{
				Information.Err().Raise(750, ctObj + "EncriptaTail", null, ctErr, null);
			}
			else if (checked((short)(Pos + Tam)) > 524)
			{
				Information.Err().Raise(750, ctObj + "EncriptaTail", null, ctErr, null);
			}
			else
			{
				short indice;
				short posicao = Pos;
				short valor;
				for (indice = 1; indice <= Tam; indice = checked((short)(indice + 1)))
				{
					valor = checked((short)System.Math.Round(100f * VBMath.Rnd() + 1f));
					SetByte(valor, posicao);
					posicao = checked((short)(posicao + 2));
					VBLibrary.VB6Methods.DoEvents6();
				}
			}
		}
		internal string DesencriptaCampo(short Pos)
		{
			// Reads the length pair at Pos, then that many character pairs, with no bounds check,
			// so Pos must point at a field written by EncriptaCampo.
			short posicao = checked((short)(Pos + 2));
			byte parteBaixa = mvLista[Pos];
			short indice;
			short parteAlta = mvLista[checked(Pos + 1)];
			string resultado = "";
			short tamanho = checked((short)(parteBaixa + (16 * parteAlta)));
			for (indice = 1; indice <= tamanho; indice = checked((short)(indice + 1)))
			{
				byte baixa = mvLista[posicao];
				parteAlta = mvLista[checked(posicao + 1)];
				resultado += Conversions.ToString(VBLibrary.VB6VariantMethods.Chr6(checked(baixa + (16 * parteAlta))));
				posicao = checked((short)(posicao + 2));
			}
			return resultado;
		}

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public Microsoft.VisualBasic.Collection BuscaRegistros(bool pVersao77 = false)
		{
			Microsoft.VisualBasic.Collection BuscaRegistros = default(Microsoft.VisualBasic.Collection);
			CRRegConexao oReg = default(CRRegConexao);
			Microsoft.VisualBasic.Collection oRegs = new Microsoft.VisualBasic.Collection();
			int Seq = 0;
			bool mSaida = false;
			short mFree = default(short);
			if (Strings.Trim(mSisPath) == "")
			{
				Information.Err().Raise(665, ctObj + "BuscaRegistros", null, ctErr, null);
			}
			else
			{
				short mMax;
				if (Strings.Right(mSisPath, 1) != "\\")
				{
					mSisPath += "\\";
				}
				Seq = 1;
				while (true)
				{
					// Names are HSeg80.cnx, HSeg801.cnx, HSeg802.cnx and so on, or HSeg77 names
					// when pVersao77 is set; the scan stops at the first missing name.
					mNomeArq = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(mSisPath + "HSeg", Interaction.IIf(pVersao77, "77", "80")), Interaction.IIf(Seq == 1, "", checked(Seq - 1))), ".cnx"));
					if (string.IsNullOrEmpty(VBLibrary.VB6Methods.Dir6(mNomeArq, FileAttribute.Normal)))
					{
						mSaida = true;
					}
					else
					{
						// Every file starts with the 600-byte layout assumed; the record size can
						// drop to 480 after its first record is read.
						iC_UBOUND = C_UBOUND;
						iC_NROBYTES = C_NROBYTES;
						iC_LIMITE = C_LIMITE;
						mMax = 0;
						mFree = checked((short)VBLibrary.VB6FileMethods.FreeFile6(0));
						VBLibrary.VB6FileMethods.FileOpen6(mFree, mNomeArq, OpenMode.Binary, OpenAccess.Read, OpenShare.Default, -1);
						mvLista = new byte[C_NROBYTES];
						LimpaVetor();
						// mvListaAux points at this same array, so each loop turn starts from the
						// 600-byte buffer unless a 480-byte one is needed.
						mvListaAux = mvLista;
						// Efetua laço até chegar no EOF
						while (!VBLibrary.VB6FileMethods.EOF6(mFree))
						{
							mvLista = mvListaAux;
							oReg = new CRRegConexao();
							oReg.Ativo = true;
							if (mMax >= 1 & !(iC_NROBYTES == C_NROBYTES))
							{
								mvLista = new byte[checked(iC_UBOUND + 1)];
							}
							// Record mMax starts at byte iC_NROBYTES*mMax+1 (1-based), so in a
							// 480-byte file the second record starts at byte 481; the first read
							// is always 600 bytes.
							VBLibrary.VB6FileMethods.FileGet6<byte>(mFree, ref mvLista, checked((short)(iC_NROBYTES * mMax) + 1), false, false);
							// A file of one 480-byte record ends inside the first, 600-byte read.
							if (VBLibrary.VB6FileMethods.EOF6(mFree) & !(mMax == 0 & VBLibrary.VB6FileMethods.LOF6(mFree) == 480))
							{
								break;
							}
							// In current records byte 420 holds 2 or 3, where 3 means trusted. A
							// value of 0 or 1 marks the older 480-byte layout, where any nonzero
							// value means trusted and DSNDefault sits at 478.
							if (GetByte(420) > 1)
							{
								oReg.Trusted = GetByte(420) == 3;
							}
							else
							{
								// Modifica o tamanho do vetor
								iC_NROBYTES = checked((short)480);
								iC_UBOUND = checked((short)(iC_NROBYTES - 1));
								iC_LIMITE = checked((short)(iC_NROBYTES - 2));
								oReg.Trusted = GetByte(420) != 0;
							}
							oReg.Metodo = GetByte(0);
							oReg.TipoBD = GetByte(2);
							oReg.FonteDados = DesencriptaCampo(4);
							oReg.UserID = DesencriptaCampo(56);
							oReg.UserPWD = DesencriptaCampo(108);
							if (GetByte(420) > 1)
							{
								oReg.DSNDefault = GetByte(594);
							}
							else
							{
								oReg.DSNDefault = GetByte(478);
							}
							// TipoBD chooses the remaining fields: 0 reads the database path, 1
							// the OleDBNET value, and any other value the server fields.
							if (oReg.TipoBD == 0)
							{
								oReg.PathBD = DesencriptaCampo(160);
							}
							else if (oReg.TipoBD == 1)
							{
								oReg.OleDBNET = GetByte(418);
							}
							else
							{
								oReg.PersistSecInfo = GetByte(422);
								oReg.UseSPAppRole = GetByte(424);
								oReg.Servidor = DesencriptaCampo(426);
							}
							oRegs.Add(oReg, null, null, null);
							mMax = checked((short)(mMax + 1));
							VBLibrary.VB6Methods.DoEvents6();
						}
					}
					// Closes the file opened for this sequence number; -1 marks the handle as
					// closed.
					if (mFree > -1)
					{
						VBLibrary.VB6FileMethods.FileClose6(new int[]{mFree});
						mFree = checked((short)(-1));
					}
					if (mSaida)
					{
						break;
					}
					Seq = checked(Seq + 1);
				}
				// Holds the records of all files in file order, and is empty when the first file
				// is missing.
				BuscaRegistros = oRegs;
			}
			return BuscaRegistros;
		}
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public bool GravaRegistros(ref Microsoft.VisualBasic.Collection pRegs)
		{
			bool GravaRegistros = default(bool);
			short nroArq = default(short);
			ProjectData.ClearProjectError();
			try
			{
				CRRegConexao oReg;
				short indice;
				int inicio;
				// seqArq 0 writes HSeg80.cnx, then HSeg801.cnx and so on; inicio is the 1-based
				// collection index where the next file begins.
				short seqArq = -1;
				inicio = 1;
				while (true)
				{
					seqArq = checked((short)(seqArq + 1));
					GravaRegistros = false;
					mvLista = new byte[C_NROBYTES];
					if (Strings.Trim(mSisPath) == "")
					{
						Information.Err().Raise(665, ctObj + "GravaRegistros", null, ctErr, null);
						return GravaRegistros;
					}
					if (Strings.Right(mSisPath, 1) != "\\")
					{
						mSisPath += "\\";
					}
					mNomeArq = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(mSisPath + "HSeg80", Interaction.IIf(seqArq == 0, "", seqArq)), ".cnx"));
					// The old file is deleted so that a shorter list leaves none of its records at
					// the end.
					if (!string.IsNullOrEmpty(FileSystem.Dir(mNomeArq, FileAttribute.Normal)))
					{
						FileSystem.Kill(mNomeArq);
					}
					LimpaVetor();
					nroArq = checked((short)VBLibrary.VB6FileMethods.FreeFile6(0));
					VBLibrary.VB6FileMethods.FileOpen6(nroArq, mNomeArq, OpenMode.Binary, OpenAccess.Default, OpenShare.Default, -1);
					bool proximoArquivo = false;
					short ultimo = checked((short)pRegs.Count);
					// Each file covers at most 50 collection indexes, counting inactive entries,
					// which are skipped. With 120 entries, HSeg80 gets indexes 1-50, HSeg801
					// 51-100 and HSeg802 101-120; when the count is an exact multiple of 50, an
					// extra empty file is created.
					for (indice = checked((short)inicio); indice <= ultimo; indice = checked((short)(indice + 1)))
					{
						oReg = (CRRegConexao)pRegs[indice];
						if (oReg.Ativo)
						{
							MontaRegistro(ref oReg);
							// Record number -1 writes at the current position, so records follow
							// each other in 600-byte steps.
							VBLibrary.VB6FileMethods.FilePut6<byte>(nroArq, mvLista, -1L, false, false);
							inicio = checked(inicio + 1);
						}
						if (indice % 50 == 0)
						{
							VBLibrary.VB6FileMethods.FileClose6(new int[]{nroArq});
							inicio = checked(indice + 1);
							proximoArquivo = true;
							break;
						}
					}
					if (!proximoArquivo)
					{
						break;
					}
				}
				// Numbered files left from an earlier, longer list would be read back with the new ones.
				while (!string.IsNullOrEmpty(FileSystem.Dir(mSisPath + "HSeg80" + checked(seqArq + 1) + ".cnx", FileAttribute.Normal)))
				{
					seqArq = checked((short)(seqArq + 1));
					FileSystem.Kill(mSisPath + "HSeg80" + seqArq + ".cnx");
				}
				GravaRegistros = true;
				VBLibrary.VB6FileMethods.FileClose6(new int[]{nroArq});
			}
			catch (Exception ex)
			{
				// Closes any open file and raises the same error number again, so callers get the
				// failure rather than a false result.
				ProjectData.SetProjectError(ex);
				if (nroArq > 0)
				{
					VBLibrary.VB6FileMethods.FileClose6(new int[]{nroArq});
				}
				Information.Err().Raise(Information.Err().Number, null, null, null, null);
				ProjectData.ClearProjectError();
			}
			return GravaRegistros;
		}
		internal void LimpaVetor()
		{
			// Zeroes the whole current buffer; callers must have assigned mvLista first.
			System.Array.Clear(mvLista, 0, mvLista.Length);
		}
		internal void MontaRegistro(ref CRRegConexao oReg)
		{
			// Offsets match what BuscaRegistros reads: Metodo at 0, TipoBD at 2, three
			// 25-character text fields at 4, 56 and 108, the trusted flag at 420 and DSNDefault at
			// 594. Every numeric property must be within 0..255.
			SetByte(oReg.Metodo, 0);
			SetByte(oReg.TipoBD, 2);
			EncriptaCampo(oReg.FonteDados, 4, 25);
			EncriptaCampo(oReg.UserID, 56, 25);
			EncriptaCampo(oReg.UserPWD, 108, 25);
			// Writing 3 or 2, never 0 or 1, marks the record as the 600-byte layout when it is
			// read back.
			SetByte((short)(oReg.Trusted ? 3 : 2), 420);
			SetByte(oReg.DSNDefault, 594);
			// Only the fields for the record's TipoBD are written; PathBD (128 characters from
			// 160) ends at byte 417, just before the OleDBNET value at 418.
			if (oReg.TipoBD == 0)
			{
				EncriptaCampo(oReg.PathBD, 160, 128);
			}
			else if (oReg.TipoBD == 1)
			{
				SetByte(oReg.OleDBNET, 418);
			}
			else
			{
				SetByte(oReg.PersistSecInfo, 422);
				SetByte(oReg.UseSPAppRole, 424);
				EncriptaCampo(oReg.Servidor, 426, 40);
			}
		}
	}

	[VB6Object("CRCfgMgr80.crEnumCnxMetodo")]
	public enum crEnumCnxMetodo
	{
		crODBC = 0,
		crOLEDB = 1
	}
}
