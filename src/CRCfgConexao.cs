/*
 * Holds the connection settings, the default user ID and the report DSN, that CR_CarregaCfgConexao
 * reads from the Conexao registry key and CR_SalvaCfgConexao writes back.
 */
namespace CRCfgMgr80
{
    using Microsoft.VisualBasic;
    using System.Runtime.InteropServices;
    using VBLibrary;

    [VB6Object("CRCfgMgr80.CRCfgConexao"), ProgId("CRCfgMgr80.CRCfgConexao")]
    public class CRCfgConexao
    {
        private string mDefaultUserID;
        private string mDSNRelats;

        public CRCfgConexao()
        {
            this.mDSNRelats = "";
            this.mDefaultUserID = "";
        }

        public string CR_DefaultUserID
        {
            get { return this.mDefaultUserID; }
            set { this.mDefaultUserID = value; }
        }

        /// <summary>
        /// Backed by mDSNRelats and stored under the registry value name DSNRelatorios.
        /// </summary>
        public string CR_DSNRelatorios
        {
            get { return this.mDSNRelats; }
            set { this.mDSNRelats = value; }
        }
    }
}
