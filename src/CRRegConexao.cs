/*
 * Holds one database connection's settings: an active flag, a trusted-login flag, the connection
 * method, the database type, the data source, server, database path, user ID and password, and
 * several numeric options. Each member is a plain field accessor except ProtIntSec, which keeps
 * its value as text and converts it on each get and set. The constructor sets the starting values
 * and then calls an empty initialize hook.
 */
namespace CRCfgMgr80
{
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System.Runtime.InteropServices;
    using VBLibrary;

    [VB6Object("CRCfgMgr80.CRRegConexao"), ProgId("CRCfgMgr80.CRRegConexao")]
    public class CRRegConexao
    {
        private bool mAtivo;
        private bool mTrusted;
        /// <summary>
        /// Not set in the constructor, so it starts at the short default of 0.
        /// </summary>
        private short mDSNDefault;
        private short mMetodo;
        private short mOleDBNET;
        private short mPersistSecInfo;
        private short mTipoBD;
        private short mUseSPAppRole;
        private string mFonteDados;
        private string mPathBD;
        /// <summary>
        /// Kept as text even though ProtIntSec exposes a short; it starts as "0".
        /// </summary>
        private string mProtIntSec;
        private string mServidor;
        private string mUserID;
        private string mUserPWD;

        private void Class_Initialize_VB6()
        {
        }

        public CRRegConexao()
        {
            this.mMetodo = 0;
            this.mAtivo = false;
            // TipoBD starts at -1, while every other numeric option starts at 0.
            this.mTipoBD = -1;
            this.mTrusted = false;
            this.mUserID = "";
            // The string fields start empty, so their getters return "" rather than null on a new
            // instance.
            this.mUserPWD = "";
            this.mFonteDados = "";
            this.mServidor = "";
            this.mPathBD = "";
            this.mOleDBNET = 0;
            this.mPersistSecInfo = 0;
            this.mUseSPAppRole = 0;
            this.mProtIntSec = Conversions.ToString(0);
            // The hook runs last, after every field has its starting value.
            this.Class_Initialize_VB6();
        }

        public bool Ativo
        {
            get { return this.mAtivo; }
            set { this.mAtivo = value; }
        }

        public string FonteDados
        {
            get { return this.mFonteDados; }
            set { this.mFonteDados = value; }
        }

        public short Metodo
        {
            get { return this.mMetodo; }
            set { this.mMetodo = value; }
        }

        public short OleDBNET
        {
            get { return this.mOleDBNET; }
            set { this.mOleDBNET = value; }
        }

        public string PathBD
        {
            get { return this.mPathBD; }
            set { this.mPathBD = value; }
        }

        public short PersistSecInfo
        {
            get { return this.mPersistSecInfo; }
            set { this.mPersistSecInfo = value; }
        }

        public string Servidor
        {
            get { return this.mServidor; }
            set { this.mServidor = value; }
        }

        public short TipoBD
        {
            get { return this.mTipoBD; }
            set { this.mTipoBD = value; }
        }

        public bool Trusted
        {
            get { return this.mTrusted; }
            set { this.mTrusted = value; }
        }

        public short UseSPAppRole
        {
            get { return this.mUseSPAppRole; }
            set { this.mUseSPAppRole = value; }
        }

        public string UserID
        {
            get { return this.mUserID; }
            set { this.mUserID = value; }
        }

        public string UserPWD
        {
            get { return this.mUserPWD; }
            set { this.mUserPWD = value; }
        }

        public short ProtIntSec
        {
            // Parses the stored text on every read: the starting "0" reads as 0, and a value set
            // earlier as 25 comes back as 25 after the round trip through "25".
            get { return Conversions.ToShort(this.mProtIntSec); }
            set { this.mProtIntSec = Conversions.ToString(value); }
        }

        public short DSNDefault
        {
            get { return this.mDSNDefault; }
            set { this.mDSNDefault = value; }
        }
    }
}
