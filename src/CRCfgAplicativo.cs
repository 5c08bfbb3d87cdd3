/*
 * Holds application settings as plain strings: the system and temporary directories, the default
 * person type, the module-close confirmation, the toolbar-title flag, and the report preview's
 * top, left, width and height. CR_CarregaCfgAplicativo in CRGerenciadorConfiguracao fills an
 * instance from the registry, and CR_SalvaCfgAplicativo writes it back. The holder itself does no
 * parsing or validation.
 */
namespace CRCfgMgr80
{
    using Microsoft.VisualBasic;
    using System.Runtime.InteropServices;
    using VBLibrary;

    [VB6Object("CRCfgMgr80.CRCfgAplicativo"), ProgId("CRCfgMgr80.CRCfgAplicativo")]
    public class CRCfgAplicativo
    {
        /// <summary>
        /// Loaded from and saved to the registry value named ConfirmaFechamModulo, which does not
        /// match this field or its property name.
        /// </summary>
        private string mConfirmaEncerraModulo;
        private string mDirSistema;
        private string mDirTemp;
        private string mMostraTituloToolbar;
        /// <summary>
        /// The four report-preview fields keep numbers as text, in the form the loader stores them
        /// after Val parsing or defaulting.
        /// </summary>
        private string mRPAltura;
        private string mRPLadoEsq;
        private string mRPLargura;
        private string mRPTopo;
        private string mTipoPessoaDefault;

        /// <summary>
        /// Every field starts as an empty string, so each property returns "" rather than null
        /// until a caller assigns it.
        /// </summary>
        public CRCfgAplicativo()
        {
            this.mDirSistema = "";
            this.mDirTemp = "";
            this.mTipoPessoaDefault = "";
            this.mConfirmaEncerraModulo = "";
            this.mMostraTituloToolbar = "";
            this.mRPAltura = "";
            this.mRPLadoEsq = "";
            this.mRPLargura = "";
            this.mRPTopo = "";
        }

        public string CR_ConfEncerraModulo
        {
            get { return this.mConfirmaEncerraModulo; }
            set { this.mConfirmaEncerraModulo = value; }
        }

        public string CR_DirSistema
        {
            get { return this.mDirSistema; }
            set { this.mDirSistema = value; }
        }

        public string CR_DirTemp
        {
            get { return this.mDirTemp; }
            set { this.mDirTemp = value; }
        }

        public string CR_MostraTituloToolbar
        {
            get { return this.mMostraTituloToolbar; }
            set { this.mMostraTituloToolbar = value; }
        }

        public string CR_RPAltura
        {
            get { return this.mRPAltura; }
            set { this.mRPAltura = value; }
        }

        public string CR_RPLadoEsq
        {
            get { return this.mRPLadoEsq; }
            set { this.mRPLadoEsq = value; }
        }

        public string CR_RPLargura
        {
            get { return this.mRPLargura; }
            set { this.mRPLargura = value; }
        }

        public string CR_RPTopo
        {
            get { return this.mRPTopo; }
            set { this.mRPTopo = value; }
        }

        public string CR_TipoPessoaDefault
        {
            get { return this.mTipoPessoaDefault; }
            set { this.mTipoPessoaDefault = value; }
        }
    }
}
