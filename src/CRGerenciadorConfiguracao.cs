/*
 * Loads and saves the two settings holders in HKEY_LOCAL_MACHINE, under SOFTWARE, a fixed vendor
 * key and a subkey named by the pVersao argument. Loading builds a new CRCfgConexao or
 * CRCfgAplicativo, fills it from the Conexao, Aplicativo and Aplicativo\ReportPreview keys,
 * normalizes the directories and preview sizes, and returns it; an empty version raises a VB error
 * instead. Saving opens the same keys writable, creates Conexao or ReportPreview when absent, and
 * writes each property back as a string value. No state is kept between calls, so loads and saves
 * may run in any order.
 */
namespace CRCfgMgr80
{
    using Microsoft.Win32;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using VBLibrary;

    [VB6Object("CRCfgMgr80.CRGerenciadorConfiguracao"), ProgId("CRCfgMgr80.CRGerenciadorConfiguracao")]
    public partial class CRGerenciadorConfiguracao : IDisposable
    {
        /// <summary>
        /// Calls the support library's initialization once per instance, before any load or save
        /// runs.
        /// </summary>
        public CRGerenciadorConfiguracao()
        {
            VisualBasic6_Support.EnsureVB6LibraryInitialization();
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public CRCfgConexao CR_CarregaCfgConexao(string pVersao)
        {
            CRCfgConexao tOut;
            CRCfgConexao cr_CarregaCfgConexao = new CRCfgConexao();
            tOut = null;
            // Uses a binary, case-sensitive compare, and CompareString treats a null pVersao as
            // empty, so both null and "" raise error 1014 with source CarregaCfgConexao.
            if (Operators.CompareString(pVersao, "", false) == 0)
            {
                Information.Err().Raise(1014, "CarregaCfgConexao", "", "MITADEX", null);
            }
            else
            {
                // Opened read-only, so the load needs no write access to the machine hive.
                RegistryKey subKey =
                    Registry.LocalMachine.OpenSubKey(
                        "SOFTWARE\\Mitadex\\" + pVersao + "\\Conexao", false);
                // When the Conexao key does not exist, the fresh holder is still returned with
                // both properties empty, not null.
                if (!(Information.IsNothing(subKey)))
                {
                    // A missing value is read as an empty string, so the holder can be saved back.
                    cr_CarregaCfgConexao.CR_DefaultUserID = Conversions.ToString(subKey.GetValue("DefaultUserID", ""));
                    cr_CarregaCfgConexao.CR_DSNRelatorios = Conversions.ToString(subKey.GetValue("DSNRelatorios", ""));
                    subKey.Close();
                }
                tOut = cr_CarregaCfgConexao;
            }
            return tOut;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public CRCfgAplicativo CR_CarregaCfgAplicativo(string pVersao)
        {
            CRCfgAplicativo tOut;
            CRCfgAplicativo cr_CarregaCfgAplicativo = new CRCfgAplicativo();
            string str = "";
            tOut = null;
            // Uses the same guard as the connection loader: an empty or null version raises 1014.
            if (Operators.CompareString(pVersao, "", false) == 0)
            {
                Information.Err().Raise(1014, "CarregaCfgAplicativo", "", "MITADEX", null);
            }
            else
            {
                RegistryKey subKey =
                    Registry.LocalMachine.OpenSubKey(
                        "SOFTWARE\\Mitadex\\" + pVersao + "\\Aplicativo", false);
                // If the Aplicativo key is missing, the directory and flag fields stay empty, and
                // only ReportPreview is still tried.
                if (!(Information.IsNothing(subKey)))
                {
                    // No default is passed here, but CompareString treats a missing value like an
                    // empty one, so either case raises error 1012 and no holder is returned.
                    str = Conversions.ToString(subKey.GetValue("DirSistema"));
                    if (Operators.CompareString(str, "", false) == 0)
                    {
                        Information.Err().Raise(1012, "CarregaCfgAplicativo", "", "MITADEX", null);
                        return tOut;
                    }
                    // Ensures a trailing backslash so callers can append file names: C:\App
                    // becomes C:\App\, while C:\App\ is kept as it is.
                    if (Operators.CompareString(Strings.Right(str, 1), @"\", false) != 0)
                    {
                        str = str + @"\";
                    }
                    cr_CarregaCfgAplicativo.CR_DirSistema = str;
                    str = Conversions.ToString(subKey.GetValue("DirTemp"));
                    // An empty or missing DirTemp falls back to DirSistema, which already ends in
                    // a backslash; otherwise the same trailing-backslash rule applies.
                    if (Operators.CompareString(str, "", false) == 0)
                    {
                        str = cr_CarregaCfgAplicativo.CR_DirSistema;
                    }
                    else if (Operators.CompareString(Strings.Right(str, 1), @"\", false) != 0)
                    {
                        str = str + @"\";
                    }
                    cr_CarregaCfgAplicativo.CR_DirTemp = str;
                    // These three reads pass an empty-string default, so a missing value reads as
                    // "" rather than raising an error.
                    cr_CarregaCfgAplicativo.CR_TipoPessoaDefault =
                        Conversions.ToString(subKey.GetValue("TipoPessoaDefault", ""));
                    cr_CarregaCfgAplicativo.CR_ConfEncerraModulo =
                        Conversions.ToString(subKey.GetValue("ConfirmaFechamModulo", ""));
                    cr_CarregaCfgAplicativo.CR_MostraTituloToolbar =
                        Conversions.ToString(subKey.GetValue("MostraTituloToolbar", ""));
                    subKey.Close();
                }
                // The preview key is opened even when Aplicativo was absent, so the sizes can load
                // without the directory values.
                subKey = 
                    Registry.LocalMachine.OpenSubKey(
                        "SOFTWARE\\Mitadex\\" + pVersao + "\\Aplicativo\\ReportPreview", false);
                if (!(Information.IsNothing(subKey)))
                {
                    // Each preview size follows one pattern: a missing or empty value takes a
                    // default, and anything else goes through Val, which keeps the leading number,
                    // so "120px" is stored as "120" and "abc" as "0".
                    str = Conversions.ToString(subKey.GetValue("Topo"));
                    if (Operators.CompareString(str, "", false) == 0)
                    {
                        // The default top is 10; the defaults for LadoEsq, Largura and Altura
                        // below are 70, 650 and 450.
                        cr_CarregaCfgAplicativo.CR_RPTopo = Conversions.ToString(10);
                    }
                    else
                    {
                        cr_CarregaCfgAplicativo.CR_RPTopo = Conversions.ToString(Conversion.Val(str));
                    }
                    str = Conversions.ToString(subKey.GetValue("LadoEsq"));
                    if (Operators.CompareString(str, "", false) == 0)
                    {
                        cr_CarregaCfgAplicativo.CR_RPLadoEsq = Conversions.ToString(70);
                    }
                    else
                    {
                        cr_CarregaCfgAplicativo.CR_RPLadoEsq = Conversions.ToString(Conversion.Val(str));
                    }
                    str = Conversions.ToString(subKey.GetValue("Largura"));
                    if (Operators.CompareString(str, "", false) == 0)
                    {
                        cr_CarregaCfgAplicativo.CR_RPLargura = Conversions.ToString(650);
                    }
                    else
                    {
                        cr_CarregaCfgAplicativo.CR_RPLargura = Conversions.ToString(Conversion.Val(str));
                    }
                    str = Conversions.ToString(subKey.GetValue("Altura"));
                    if (Operators.CompareString(str, "", false) == 0)
                    {
                        cr_CarregaCfgAplicativo.CR_RPAltura = Conversions.ToString(450);
                    }
                    else
                    {
                        cr_CarregaCfgAplicativo.CR_RPAltura = Conversions.ToString(Conversion.Val(str));
                    }
                    subKey.Close();
                }
                // If the ReportPreview key is absent, the four preview fields stay empty strings
                // rather than taking the defaults.
                tOut = cr_CarregaCfgAplicativo;
            }
            return tOut;
        }

        /// <summary>
        /// Writes both connection values to the Conexao key, first creating that subkey under the
        /// version key when it is absent.
        /// </summary>
        public void CR_SalvaCfgConexao(string pVersao, CRCfgConexao pCfgConexao)
        {
            RegistryKey subKey = 
                Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Mitadex\\" + pVersao + "\\Conexao", true);
            if (Information.IsNothing(subKey))
            {
                subKey = 
                    Registry.LocalMachine.OpenSubKey(
                        "SOFTWARE\\Mitadex\\" + pVersao, true);
                // CreateSubKey's result is closed and the key is reopened writable before the
                // values are set.
                subKey.CreateSubKey("Conexao").Close();
                // The version key stays open only long enough to open the new Conexao child from
                // it, then it is closed so that just the child remains open.
                RegistryKey chaveVersao = subKey;
                subKey = subKey.OpenSubKey("Conexao", true);
                chaveVersao.Close();
            }
            // SetValue with a string writes a string value, replacing any existing value of that
            // name.
            subKey.SetValue("DefaultUserID", pCfgConexao.CR_DefaultUserID);
            subKey.SetValue("DSNRelatorios", pCfgConexao.CR_DSNRelatorios);
            subKey.Close();
        }

        /// <summary>
        /// Saves only when the Aplicativo key already exists; otherwise nothing is written, not
        /// even the preview sizes. Each value goes back under the same name the loader reads.
        /// </summary>
        public void CR_SalvaCfgAplicativo(string pVersao, CRCfgAplicativo pCfgApp)
        {
            RegistryKey subKey = 
                Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Mitadex\\" + pVersao + "\\Aplicativo", true);
            if (!(Information.IsNothing(subKey)))
            {
                // DirSistema and DirTemp are written as held, including any trailing backslash the
                // loader added.
                subKey.SetValue("ConfirmaFechamModulo", pCfgApp.CR_ConfEncerraModulo);
                subKey.SetValue("MostraTituloToolbar", pCfgApp.CR_MostraTituloToolbar);
                subKey.SetValue("DirSistema", pCfgApp.CR_DirSistema);
                subKey.SetValue("DirTemp", pCfgApp.CR_DirTemp);
                subKey.SetValue("TipoPessoaDefault", pCfgApp.CR_TipoPessoaDefault);
                subKey.Close();
                subKey = 
                    Registry.LocalMachine.OpenSubKey(
                        "SOFTWARE\\Mitadex\\" + pVersao + "\\Aplicativo\\ReportPreview", true);
                // A missing ReportPreview is created under Aplicativo, which was just found to
                // exist, and then reopened writable.
                if (Information.IsNothing(subKey))
                {
                    subKey = 
                        Registry.LocalMachine.OpenSubKey(
                            "SOFTWARE\\Mitadex\\" + pVersao + "\\Aplicativo", true);
                    subKey.CreateSubKey("ReportPreview").Close();
                    RegistryKey chaveAplicativo = subKey;
                    subKey = subKey.OpenSubKey("ReportPreview", true);
                    chaveAplicativo.Close();
                }
                // The sizes are written as strings, matching the loader, which reads them as text
                // and Val-parses them.
                subKey.SetValue("Topo", pCfgApp.CR_RPTopo);
                subKey.SetValue("LadoEsq", pCfgApp.CR_RPLadoEsq);
                subKey.SetValue("Altura", pCfgApp.CR_RPAltura);
                subKey.SetValue("Largura", pCfgApp.CR_RPLargura);
                subKey.Close();
            }
        }

        /// <summary>
        /// Like CRRegConexao's Class_Initialize_VB6, it has nothing to do: the class holds nothing
        /// to release.
        /// </summary>
        private void Class_Terminate_VB6()
        {
        }

        /// <summary>
        /// Releases through Dispose(true) and tells the GC not to finalize this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calls the empty terminate hook whatever the value of disposing, so disposal does nothing
        /// beyond that call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Class_Terminate_VB6();
        }
    }
}
