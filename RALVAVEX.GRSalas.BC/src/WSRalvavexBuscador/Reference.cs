namespace RALVAVEX.GRSalas.BC.WSRalvavexBuscador {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceRalvavexMasterBDSoap", Namespace="http://tempuri.org/")]
    public partial class ServiceRalvavexMasterBD : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Login", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Login(string email, string password, string codigoApli, string aplicacion, string url) {
            object[] results = this.Invoke("Login", new object[] {
                        email,
                        password,
                        codigoApli,
                        aplicacion,
                        url});
            return ((string)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsArea {
        
        private WsAreaUteEmpresa[] aREA_UTE_EMPRESAField;
        
        private WsAreaUteSocio[] aREA_UTE_SOCIOField;
        
        private int iD_EMPRESAField;
        
        private int iD_AREAField;
        
        private string iD_EMPRESA_ERPField;
        
        private string iD_AREA_ERPField;
        
        private int iD_PAR_AField;
        
        private int iD_PAR_ABField;
        
        private int iD_PAR_ABCField;
        
        private string iD_AREA_CON_ERPField;
        
        private string iD_AREA_SUP_ERPField;
        
        private string dESC_EMPRESAField;
        
        private string dESC_AREAField;
        
        private string dESC_AREA_BUSCADORField;
        
        private string dESC_PAR_AField;
        
        private string dESC_PAR_ABField;
        
        private string dESC_PAR_ABCField;
        
        private int iD_PAISField;
        
        private string dESC_PAISField;
        
        private int iD_PAIS_PROVINCIAField;
        
        private string dESC_PROVINCIAField;
        
        private bool eRPField;
        
        private char pAR_FField;
        
        private char aCTIVOField;
        
        private string cIUDADField;
        
        private string dIRECCIONField;
        
        private string cOD_POSTALField;
        
        private string tELEFONOField;
        
        private string eXTENSIONField;
        
        private string fAXField;
        
        private string eMAILField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AREA_UTE_EMPRESA")]
        public WsAreaUteEmpresa[] AREA_UTE_EMPRESA {
            get {
                return this.aREA_UTE_EMPRESAField;
            }
            set {
                this.aREA_UTE_EMPRESAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AREA_UTE_SOCIO")]
        public WsAreaUteSocio[] AREA_UTE_SOCIO {
            get {
                return this.aREA_UTE_SOCIOField;
            }
            set {
                this.aREA_UTE_SOCIOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_EMPRESA {
            get {
                return this.iD_EMPRESAField;
            }
            set {
                this.iD_EMPRESAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_AREA {
            get {
                return this.iD_AREAField;
            }
            set {
                this.iD_AREAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID_EMPRESA_ERP {
            get {
                return this.iD_EMPRESA_ERPField;
            }
            set {
                this.iD_EMPRESA_ERPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID_AREA_ERP {
            get {
                return this.iD_AREA_ERPField;
            }
            set {
                this.iD_AREA_ERPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAR_A {
            get {
                return this.iD_PAR_AField;
            }
            set {
                this.iD_PAR_AField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAR_AB {
            get {
                return this.iD_PAR_ABField;
            }
            set {
                this.iD_PAR_ABField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAR_ABC {
            get {
                return this.iD_PAR_ABCField;
            }
            set {
                this.iD_PAR_ABCField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID_AREA_CON_ERP {
            get {
                return this.iD_AREA_CON_ERPField;
            }
            set {
                this.iD_AREA_CON_ERPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID_AREA_SUP_ERP {
            get {
                return this.iD_AREA_SUP_ERPField;
            }
            set {
                this.iD_AREA_SUP_ERPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_EMPRESA {
            get {
                return this.dESC_EMPRESAField;
            }
            set {
                this.dESC_EMPRESAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_AREA {
            get {
                return this.dESC_AREAField;
            }
            set {
                this.dESC_AREAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_AREA_BUSCADOR {
            get {
                return this.dESC_AREA_BUSCADORField;
            }
            set {
                this.dESC_AREA_BUSCADORField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PAR_A {
            get {
                return this.dESC_PAR_AField;
            }
            set {
                this.dESC_PAR_AField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PAR_AB {
            get {
                return this.dESC_PAR_ABField;
            }
            set {
                this.dESC_PAR_ABField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PAR_ABC {
            get {
                return this.dESC_PAR_ABCField;
            }
            set {
                this.dESC_PAR_ABCField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAIS {
            get {
                return this.iD_PAISField;
            }
            set {
                this.iD_PAISField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PAIS {
            get {
                return this.dESC_PAISField;
            }
            set {
                this.dESC_PAISField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAIS_PROVINCIA {
            get {
                return this.iD_PAIS_PROVINCIAField;
            }
            set {
                this.iD_PAIS_PROVINCIAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PROVINCIA {
            get {
                return this.dESC_PROVINCIAField;
            }
            set {
                this.dESC_PROVINCIAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ERP {
            get {
                return this.eRPField;
            }
            set {
                this.eRPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public char PAR_F {
            get {
                return this.pAR_FField;
            }
            set {
                this.pAR_FField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public char ACTIVO {
            get {
                return this.aCTIVOField;
            }
            set {
                this.aCTIVOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CIUDAD {
            get {
                return this.cIUDADField;
            }
            set {
                this.cIUDADField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DIRECCION {
            get {
                return this.dIRECCIONField;
            }
            set {
                this.dIRECCIONField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string COD_POSTAL {
            get {
                return this.cOD_POSTALField;
            }
            set {
                this.cOD_POSTALField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TELEFONO {
            get {
                return this.tELEFONOField;
            }
            set {
                this.tELEFONOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EXTENSION {
            get {
                return this.eXTENSIONField;
            }
            set {
                this.eXTENSIONField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FAX {
            get {
                return this.fAXField;
            }
            set {
                this.fAXField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EMAIL {
            get {
                return this.eMAILField;
            }
            set {
                this.eMAILField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsAreaUteEmpresa {
        
        private int iD_EMPRESA_UTEField;
        
        private string dESC_EMPRESA_UTEField;
        
        private decimal pCT_PARTICIPACIONField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_EMPRESA_UTE {
            get {
                return this.iD_EMPRESA_UTEField;
            }
            set {
                this.iD_EMPRESA_UTEField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_EMPRESA_UTE {
            get {
                return this.dESC_EMPRESA_UTEField;
            }
            set {
                this.dESC_EMPRESA_UTEField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal PCT_PARTICIPACION {
            get {
                return this.pCT_PARTICIPACIONField;
            }
            set {
                this.pCT_PARTICIPACIONField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsDivisionCulture {
        
        private string cULTUREField;
        
        private string dESCRIPCIONField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CULTURE {
            get {
                return this.cULTUREField;
            }
            set {
                this.cULTUREField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESCRIPCION {
            get {
                return this.dESCRIPCIONField;
            }
            set {
                this.dESCRIPCIONField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsDivision {
        
        private WsDivisionCulture[] nOMBRE_DIVISIONField;
        
        private int iD_DIVISIONField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("NOMBRE_DIVISION")]
        public WsDivisionCulture[] NOMBRE_DIVISION {
            get {
                return this.nOMBRE_DIVISIONField;
            }
            set {
                this.nOMBRE_DIVISIONField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_DIVISION {
            get {
                return this.iD_DIVISIONField;
            }
            set {
                this.iD_DIVISIONField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsCentroDetalle {
        
        private int iD_CENTROField;
        
        private string cOD_CENTROField;
        
        private string nOMBRE_CENTROField;
        
        private string iSO_PAISField;
        
        private string cOD_POSTALField;
        
        private string dIRECCIONField;
        
        private string lOCALIDADField;
        
        private bool aCTIVOField;
        
        private bool fICTICIOField;
        
        private string fH_ALTAField;
        
        private string fH_BAJAField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_CENTRO {
            get {
                return this.iD_CENTROField;
            }
            set {
                this.iD_CENTROField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string COD_CENTRO {
            get {
                return this.cOD_CENTROField;
            }
            set {
                this.cOD_CENTROField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NOMBRE_CENTRO {
            get {
                return this.nOMBRE_CENTROField;
            }
            set {
                this.nOMBRE_CENTROField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ISO_PAIS {
            get {
                return this.iSO_PAISField;
            }
            set {
                this.iSO_PAISField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string COD_POSTAL {
            get {
                return this.cOD_POSTALField;
            }
            set {
                this.cOD_POSTALField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DIRECCION {
            get {
                return this.dIRECCIONField;
            }
            set {
                this.dIRECCIONField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LOCALIDAD {
            get {
                return this.lOCALIDADField;
            }
            set {
                this.lOCALIDADField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ACTIVO {
            get {
                return this.aCTIVOField;
            }
            set {
                this.aCTIVOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FICTICIO {
            get {
                return this.fICTICIOField;
            }
            set {
                this.fICTICIOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FH_ALTA {
            get {
                return this.fH_ALTAField;
            }
            set {
                this.fH_ALTAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FH_BAJA {
            get {
                return this.fH_BAJAField;
            }
            set {
                this.fH_BAJAField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsCentro {
        
        private int iD_CENTROField;
        
        private string nOMBRE_CENTROField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_CENTRO {
            get {
                return this.iD_CENTROField;
            }
            set {
                this.iD_CENTROField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NOMBRE_CENTRO {
            get {
                return this.nOMBRE_CENTROField;
            }
            set {
                this.nOMBRE_CENTROField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsMoneda {
        
        private int iD_MONEDAField;
        
        private string dESC_MONEDAField;
        
        private string sIMBOLOField;
        
        private string iD_MONEDA_ERPField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_MONEDA {
            get {
                return this.iD_MONEDAField;
            }
            set {
                this.iD_MONEDAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_MONEDA {
            get {
                return this.dESC_MONEDAField;
            }
            set {
                this.dESC_MONEDAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SIMBOLO {
            get {
                return this.sIMBOLOField;
            }
            set {
                this.sIMBOLOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID_MONEDA_ERP {
            get {
                return this.iD_MONEDA_ERPField;
            }
            set {
                this.iD_MONEDA_ERPField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsPersonaPuesto {
        
        private int iD_PERSONAField;
        
        private int iD_PERSONA_PUESTOField;
        
        private int iD_PUESTOField;
        
        private int pROCEDENCIAField;
        
        private bool pRINCIPALField;
        
        private bool vISUALIZARField;
        
        private int iD_EMPRESAField;
        
        private int iD_AREAField;
        
        private string dIRECCIONField;
        
        private int iD_PAISField;
        
        private int iD_PAIS_PROVINCIAField;
        
        private string cOD_POSTALField;
        
        private string tELEFONOField;
        
        private string eXT_TELEFONOField;
        
        private string mOVILField;
        
        private string eXT_MOVILField;
        
        private string fAXField;
        
        private string eXT_FAXField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PERSONA {
            get {
                return this.iD_PERSONAField;
            }
            set {
                this.iD_PERSONAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PERSONA_PUESTO {
            get {
                return this.iD_PERSONA_PUESTOField;
            }
            set {
                this.iD_PERSONA_PUESTOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PUESTO {
            get {
                return this.iD_PUESTOField;
            }
            set {
                this.iD_PUESTOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PROCEDENCIA {
            get {
                return this.pROCEDENCIAField;
            }
            set {
                this.pROCEDENCIAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PRINCIPAL {
            get {
                return this.pRINCIPALField;
            }
            set {
                this.pRINCIPALField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool VISUALIZAR {
            get {
                return this.vISUALIZARField;
            }
            set {
                this.vISUALIZARField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_EMPRESA {
            get {
                return this.iD_EMPRESAField;
            }
            set {
                this.iD_EMPRESAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_AREA {
            get {
                return this.iD_AREAField;
            }
            set {
                this.iD_AREAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DIRECCION {
            get {
                return this.dIRECCIONField;
            }
            set {
                this.dIRECCIONField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAIS {
            get {
                return this.iD_PAISField;
            }
            set {
                this.iD_PAISField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAIS_PROVINCIA {
            get {
                return this.iD_PAIS_PROVINCIAField;
            }
            set {
                this.iD_PAIS_PROVINCIAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string COD_POSTAL {
            get {
                return this.cOD_POSTALField;
            }
            set {
                this.cOD_POSTALField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TELEFONO {
            get {
                return this.tELEFONOField;
            }
            set {
                this.tELEFONOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EXT_TELEFONO {
            get {
                return this.eXT_TELEFONOField;
            }
            set {
                this.eXT_TELEFONOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MOVIL {
            get {
                return this.mOVILField;
            }
            set {
                this.mOVILField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EXT_MOVIL {
            get {
                return this.eXT_MOVILField;
            }
            set {
                this.eXT_MOVILField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FAX {
            get {
                return this.fAXField;
            }
            set {
                this.fAXField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EXT_FAX {
            get {
                return this.eXT_FAXField;
            }
            set {
                this.eXT_FAXField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsPersona {
        
        private WsPersonaPuesto[] pERSONA_PUESTOField;
        
        private int iD_PERSONAField;
        
        private string nIFField;
        
        private string nOMBREField;
        
        private string eMAILField;
        
        private string aPELLIDO1Field;
        
        private string aPELLIDO2Field;
        
        private bool aCTIVOField;
        
        private int pROCEDENCIAField;
        
        private string eMAIL_ALTERNATIVOField;
        
        private string tELEFONO_ALTERNATIVOField;
        
        private string fAX_ALTERNATIVOField;
        
        private int iD_PERSONA_GESUSUField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("PERSONA_PUESTO")]
        public WsPersonaPuesto[] PERSONA_PUESTO {
            get {
                return this.pERSONA_PUESTOField;
            }
            set {
                this.pERSONA_PUESTOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PERSONA {
            get {
                return this.iD_PERSONAField;
            }
            set {
                this.iD_PERSONAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NIF {
            get {
                return this.nIFField;
            }
            set {
                this.nIFField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NOMBRE {
            get {
                return this.nOMBREField;
            }
            set {
                this.nOMBREField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EMAIL {
            get {
                return this.eMAILField;
            }
            set {
                this.eMAILField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string APELLIDO1 {
            get {
                return this.aPELLIDO1Field;
            }
            set {
                this.aPELLIDO1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string APELLIDO2 {
            get {
                return this.aPELLIDO2Field;
            }
            set {
                this.aPELLIDO2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ACTIVO {
            get {
                return this.aCTIVOField;
            }
            set {
                this.aCTIVOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PROCEDENCIA {
            get {
                return this.pROCEDENCIAField;
            }
            set {
                this.pROCEDENCIAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EMAIL_ALTERNATIVO {
            get {
                return this.eMAIL_ALTERNATIVOField;
            }
            set {
                this.eMAIL_ALTERNATIVOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TELEFONO_ALTERNATIVO {
            get {
                return this.tELEFONO_ALTERNATIVOField;
            }
            set {
                this.tELEFONO_ALTERNATIVOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FAX_ALTERNATIVO {
            get {
                return this.fAX_ALTERNATIVOField;
            }
            set {
                this.fAX_ALTERNATIVOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PERSONA_GESUSU {
            get {
                return this.iD_PERSONA_GESUSUField;
            }
            set {
                this.iD_PERSONA_GESUSUField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsPuesto {
        
        private int iD_PUESTOField;
        
        private string dESC_PUESTOField;
        
        private string iD_PUESTO_ERPField;
        
        private string dESC_PUESTO_BUSCADORField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PUESTO {
            get {
                return this.iD_PUESTOField;
            }
            set {
                this.iD_PUESTOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PUESTO {
            get {
                return this.dESC_PUESTOField;
            }
            set {
                this.dESC_PUESTOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID_PUESTO_ERP {
            get {
                return this.iD_PUESTO_ERPField;
            }
            set {
                this.iD_PUESTO_ERPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PUESTO_BUSCADOR {
            get {
                return this.dESC_PUESTO_BUSCADORField;
            }
            set {
                this.dESC_PUESTO_BUSCADORField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsParABC {
        
        private int iD_EMPRESAField;
        
        private int iD_PAR_AField;
        
        private int iD_PAR_ABField;
        
        private int iD_PAR_ABCField;
        
        private string iD_PAR_ABC_ERPField;
        
        private int iD_PAISField;
        
        private string dESC_PAISField;
        
        private int iD_PAIS_PROVINCIAField;
        
        private string dESC_PROVINCIAField;
        
        private string dESC_EMPRESAField;
        
        private string dESC_PAR_AField;
        
        private string dESC_PAR_ABField;
        
        private string dESC_PAR_ABCField;
        
        private string dESC_PAR_ABC_BUSCADORField;
        
        private bool eRPField;
        
        private string dIRECCIONField;
        
        private string cOD_POSTALField;
        
        private string tELEFONOField;
        
        private string eXTENSIONField;
        
        private string fAXField;
        
        private string eMAILField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_EMPRESA {
            get {
                return this.iD_EMPRESAField;
            }
            set {
                this.iD_EMPRESAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAR_A {
            get {
                return this.iD_PAR_AField;
            }
            set {
                this.iD_PAR_AField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAR_AB {
            get {
                return this.iD_PAR_ABField;
            }
            set {
                this.iD_PAR_ABField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAR_ABC {
            get {
                return this.iD_PAR_ABCField;
            }
            set {
                this.iD_PAR_ABCField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID_PAR_ABC_ERP {
            get {
                return this.iD_PAR_ABC_ERPField;
            }
            set {
                this.iD_PAR_ABC_ERPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAIS {
            get {
                return this.iD_PAISField;
            }
            set {
                this.iD_PAISField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PAIS {
            get {
                return this.dESC_PAISField;
            }
            set {
                this.dESC_PAISField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAIS_PROVINCIA {
            get {
                return this.iD_PAIS_PROVINCIAField;
            }
            set {
                this.iD_PAIS_PROVINCIAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PROVINCIA {
            get {
                return this.dESC_PROVINCIAField;
            }
            set {
                this.dESC_PROVINCIAField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_EMPRESA {
            get {
                return this.dESC_EMPRESAField;
            }
            set {
                this.dESC_EMPRESAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PAR_A {
            get {
                return this.dESC_PAR_AField;
            }
            set {
                this.dESC_PAR_AField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PAR_AB {
            get {
                return this.dESC_PAR_ABField;
            }
            set {
                this.dESC_PAR_ABField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PAR_ABC {
            get {
                return this.dESC_PAR_ABCField;
            }
            set {
                this.dESC_PAR_ABCField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DESC_PAR_ABC_BUSCADOR {
            get {
                return this.dESC_PAR_ABC_BUSCADORField;
            }
            set {
                this.dESC_PAR_ABC_BUSCADORField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ERP {
            get {
                return this.eRPField;
            }
            set {
                this.eRPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DIRECCION {
            get {
                return this.dIRECCIONField;
            }
            set {
                this.dIRECCIONField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string COD_POSTAL {
            get {
                return this.cOD_POSTALField;
            }
            set {
                this.cOD_POSTALField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TELEFONO {
            get {
                return this.tELEFONOField;
            }
            set {
                this.tELEFONOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EXTENSION {
            get {
                return this.eXTENSIONField;
            }
            set {
                this.eXTENSIONField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FAX {
            get {
                return this.fAXField;
            }
            set {
                this.fAXField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EMAIL {
            get {
                return this.eMAILField;
            }
            set {
                this.eMAILField = value;
            }
        }
    }    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsAreaUteSocio {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WsPais {
        
        private int iD_PAISField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ID_PAIS {
            get {
                return this.iD_PAISField;
            }
            set {
                this.iD_PAISField = value;
            }
        }
    }
}
