/*
 * Defines the LINQ to SQL entity for the LOG_OPERACIONES_SALAS table, a set of plain data classes,
 * the LogOperacionesSalas service and several mappers that copy LINQ rows into those data classes.
 * GuardarDatosLOG reads one RESERVA row plus the attendee and resource rows of one repetition. It
 * flattens them into a new LOG_OPERACIONES_SALAS entity and hands it to guardar. guardar inserts
 * that entity inside a TransactionScope and turns SQL errors into BusinessException or wrapped
 * exceptions. The mappers take LINQ entities and build Dato objects, nesting child mappers for
 * attendee collections and time zones.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Transactions;
using RALVAVEX.GRSalas.BC.Resources;
using Avalora.ExceptionManagement;
using System.Configuration;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>
    /// Maps one row of the operations log table. Each setter raises PropertyChanging before
    /// assigning and PropertyChanged after, which LINQ to SQL change tracking and data binding rely
    /// on. DataMember orders fix the serialized field sequence. The SALA association is not a
    /// DataMember, so only ID_SALA travels in serialized copies.
    /// </summary>
    [Table(Name = "dbo.LOG_OPERACIONES_SALAS")]
    [DataContract]
    public class LOG_OPERACIONES_SALAS : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		
		/// <summary>
		/// A single shared instance is passed on every PropertyChanging raise, so listeners receive
		/// an empty property name rather than the name of the member that is changing.
		/// </summary>
		private static System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new System.ComponentModel.PropertyChangingEventArgs(String.Empty);
		
		private int _ID_LOG_OPERACION;
		
		private string _USUARIO_OPERACION;
		
		private System.Nullable<System.DateTime> _FECHA_OPERACION;
		
		private bool _OPERACION;
		
		private System.DateTime _FECHA;
		
		private System.TimeSpan _HORA_INI;
		
		private System.TimeSpan _HORA_FIN;
		
		private string _DESCRIPCION;
		
		private string _OBSERVACIONES;
		
		private int _ID_SALA;
		
		private string _CONVOCADOS;
		
		private string _RECURSOS;
		
		private string _NOMBRE_SOLICITANTE;
		
		private string _EMAIL_SOLICITANTE;
		
		private string _NOMBRE_PETICIONARIO;
		
		private string _EMAIL_PETICIONARIO;
		
		private string _USUARIO_CREADOR;
		
		private System.Nullable<System.DateTime> _FECHA_CREACION;
		
		private string _USUARIO_MODIFICACION;
		
		private System.Nullable<System.DateTime> _FECHA_MODIFICACION;
		
		private System.Nullable<int> _REPETICIONES;

		/// <summary>
		/// Holds the related SALA, either loaded by the data context or assigned through the SALA
		/// property. Its HasLoadedOrAssignedValue flag decides whether ID_SALA may still be set
		/// directly.
		/// </summary>
		private EntityRef<SALA> _SALA;

		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public LOG_OPERACIONES_SALAS()
		{
			// Resets the association holder. OnDeserializing repeats this call because
			// DataContract deserialization skips constructors.
			this.Initialize();
		}
		
		/// <summary>
		/// IsDbGenerated with AutoSync.OnInsert means the database assigns the identity, and
		/// SubmitChanges copies it back into this property after the insert. Any value set before
		/// inserting is not the stored key.
		/// </summary>
		[Column(Storage="_ID_LOG_OPERACION", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		[DataMember(Order=1)]
		public int ID_LOG_OPERACION
		{
			get
			{
				return this._ID_LOG_OPERACION;
			}
			set
			{
				// Assigning the value the property already holds raises no events and marks
				// nothing as changed. SendPropertyChanging runs before the assignment so the
				// tracker can still see the old value.
				if ((this._ID_LOG_OPERACION != value))
				{
					this.SendPropertyChanging();
					this._ID_LOG_OPERACION = value;
					this.SendPropertyChanged("ID_LOG_OPERACION");
				}
			}
		}
		
		/// <summary>
		/// NOT NULL with CanBeNull=false, like DESCRIPCION and both email columns, so a null here
		/// makes the insert fail. The other string columns accept null.
		/// </summary>
		[Column(Storage="_USUARIO_OPERACION", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		[DataMember(Order=2)]
		public string USUARIO_OPERACION
		{
			get
			{
				return this._USUARIO_OPERACION;
			}
			set
			{
				if ((this._USUARIO_OPERACION != value))
				{
					this.SendPropertyChanging();
					this._USUARIO_OPERACION = value;
					this.SendPropertyChanged("USUARIO_OPERACION");
				}
			}
		}
		
		[Column(Storage="_FECHA_OPERACION", DbType="DateTime")]
		[DataMember(Order=3)]
		public System.Nullable<System.DateTime> FECHA_OPERACION
		{
			get
			{
				return this._FECHA_OPERACION;
			}
			set
			{
				if ((this._FECHA_OPERACION != value))
				{
					this.SendPropertyChanging();
					this._FECHA_OPERACION = value;
					this.SendPropertyChanged("FECHA_OPERACION");
				}
			}
		}
		
		/// <summary>
		/// Stored as a SQL bit. The caller of GuardarDatosLOG supplies it, and this file does not
		/// interpret it.
		/// </summary>
		[Column(Storage="_OPERACION", DbType="Bit NOT NULL")]
		[DataMember(Order=4)]
		public bool OPERACION
		{
			get
			{
				return this._OPERACION;
			}
			set
			{
				if ((this._OPERACION != value))
				{
					this.SendPropertyChanging();
					this._OPERACION = value;
					this.SendPropertyChanged("OPERACION");
				}
			}
		}
		
		[Column(Storage="_FECHA", DbType="DateTime NOT NULL")]
		[DataMember(Order=5)]
		public System.DateTime FECHA
		{
			get
			{
				return this._FECHA;
			}
			set
			{
				if ((this._FECHA != value))
				{
					this.SendPropertyChanging();
					this._FECHA = value;
					this.SendPropertyChanged("FECHA");
				}
			}
		}
		
		/// <summary>
		/// TimeSpan maps to a SQL time column, which only holds values from zero up to just under
		/// 24 hours, so HORA_INI and HORA_FIN must stay within a single day.
		/// </summary>
		[Column(Storage="_HORA_INI", DbType="Time NOT NULL")]
		[DataMember(Order=6)]
		public System.TimeSpan HORA_INI
		{
			get
			{
				return this._HORA_INI;
			}
			set
			{
				if ((this._HORA_INI != value))
				{
					this.SendPropertyChanging();
					this._HORA_INI = value;
					this.SendPropertyChanged("HORA_INI");
				}
			}
		}
		
		[Column(Storage="_HORA_FIN", DbType="Time NOT NULL")]
		[DataMember(Order=7)]
		public System.TimeSpan HORA_FIN
		{
			get
			{
				return this._HORA_FIN;
			}
			set
			{
				if ((this._HORA_FIN != value))
				{
					this.SendPropertyChanging();
					this._HORA_FIN = value;
					this.SendPropertyChanged("HORA_FIN");
				}
			}
		}
		
		[Column(Storage="_DESCRIPCION", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
		[DataMember(Order=8)]
		public string DESCRIPCION
		{
			get
			{
				return this._DESCRIPCION;
			}
			set
			{
				if ((this._DESCRIPCION != value))
				{
					this.SendPropertyChanging();
					this._DESCRIPCION = value;
					this.SendPropertyChanged("DESCRIPCION");
				}
			}
		}
		
		[Column(Storage="_OBSERVACIONES", DbType="NVarChar(MAX)")]
		[DataMember(Order=9)]
		public string OBSERVACIONES
		{
			get
			{
				return this._OBSERVACIONES;
			}
			set
			{
				if ((this._OBSERVACIONES != value))
				{
					this.SendPropertyChanging();
					this._OBSERVACIONES = value;
					this.SendPropertyChanged("OBSERVACIONES");
				}
			}
		}
		
		[Column(Storage="_ID_SALA", DbType="Int NOT NULL")]
		[DataMember(Order=10)]
		public int ID_SALA
		{
			get
			{
				return this._ID_SALA;
			}
			set
			{
				if ((this._ID_SALA != value))
				{
					// Once SALA has been loaded or assigned, the key can no longer be changed on
					// its own, so it cannot drift from the associated entity. Change the room by
					// assigning SALA instead. For a new, unattached log the flag is false and
					// direct assignment works, which GuardarDatosLOG relies on.
					if (this._SALA.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ID_SALA = value;
					this.SendPropertyChanged("ID_SALA");
				}
			}
		}
		
		[Column(Storage="_CONVOCADOS", DbType="NVarChar(MAX)")]
		[DataMember(Order=11)]
		public string CONVOCADOS
		{
			get
			{
				return this._CONVOCADOS;
			}
			set
			{
				if ((this._CONVOCADOS != value))
				{
					this.SendPropertyChanging();
					this._CONVOCADOS = value;
					this.SendPropertyChanged("CONVOCADOS");
				}
			}
		}
		
		[Column(Storage="_RECURSOS", DbType="NVarChar(MAX)")]
		[DataMember(Order=12)]
		public string RECURSOS
		{
			get
			{
				return this._RECURSOS;
			}
			set
			{
				if ((this._RECURSOS != value))
				{
					this.SendPropertyChanging();
					this._RECURSOS = value;
					this.SendPropertyChanged("RECURSOS");
				}
			}
		}
		
		[Column(Storage="_NOMBRE_SOLICITANTE", DbType="NVarChar(250)")]
		[DataMember(Order=13)]
		public string NOMBRE_SOLICITANTE
		{
			get
			{
				return this._NOMBRE_SOLICITANTE;
			}
			set
			{
				if ((this._NOMBRE_SOLICITANTE != value))
				{
					this.SendPropertyChanging();
					this._NOMBRE_SOLICITANTE = value;
					this.SendPropertyChanged("NOMBRE_SOLICITANTE");
				}
			}
		}
		
		[Column(Storage="_EMAIL_SOLICITANTE", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		[DataMember(Order=14)]
		public string EMAIL_SOLICITANTE
		{
			get
			{
				return this._EMAIL_SOLICITANTE;
			}
			set
			{
				if ((this._EMAIL_SOLICITANTE != value))
				{
					this.SendPropertyChanging();
					this._EMAIL_SOLICITANTE = value;
					this.SendPropertyChanged("EMAIL_SOLICITANTE");
				}
			}
		}
		
		[Column(Storage="_NOMBRE_PETICIONARIO", DbType="NVarChar(250)")]
		[DataMember(Order=15)]
		public string NOMBRE_PETICIONARIO
		{
			get
			{
				return this._NOMBRE_PETICIONARIO;
			}
			set
			{
				if ((this._NOMBRE_PETICIONARIO != value))
				{
					this.SendPropertyChanging();
					this._NOMBRE_PETICIONARIO = value;
					this.SendPropertyChanged("NOMBRE_PETICIONARIO");
				}
			}
		}
		
		[Column(Storage="_EMAIL_PETICIONARIO", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		[DataMember(Order=16)]
		public string EMAIL_PETICIONARIO
		{
			get
			{
				return this._EMAIL_PETICIONARIO;
			}
			set
			{
				if ((this._EMAIL_PETICIONARIO != value))
				{
					this.SendPropertyChanging();
					this._EMAIL_PETICIONARIO = value;
					this.SendPropertyChanged("EMAIL_PETICIONARIO");
				}
			}
		}
		
		[Column(Storage="_USUARIO_CREADOR", DbType="NVarChar(250)")]
		[DataMember(Order=17)]
		public string USUARIO_CREADOR
		{
			get
			{
				return this._USUARIO_CREADOR;
			}
			set
			{
				if ((this._USUARIO_CREADOR != value))
				{
					this.SendPropertyChanging();
					this._USUARIO_CREADOR = value;
					this.SendPropertyChanged("USUARIO_CREADOR");
				}
			}
		}
		
		[Column(Storage="_FECHA_CREACION", DbType="DateTime")]
		[DataMember(Order=18)]
		public System.Nullable<System.DateTime> FECHA_CREACION
		{
			get
			{
				return this._FECHA_CREACION;
			}
			set
			{
				if ((this._FECHA_CREACION != value))
				{
					this.SendPropertyChanging();
					this._FECHA_CREACION = value;
					this.SendPropertyChanged("FECHA_CREACION");
				}
			}
		}
		
		[Column(Storage="_USUARIO_MODIFICACION", DbType="NVarChar(250)")]
		[DataMember(Order=19)]
		public string USUARIO_MODIFICACION
		{
			get
			{
				return this._USUARIO_MODIFICACION;
			}
			set
			{
				if ((this._USUARIO_MODIFICACION != value))
				{
					this.SendPropertyChanging();
					this._USUARIO_MODIFICACION = value;
					this.SendPropertyChanged("USUARIO_MODIFICACION");
				}
			}
		}
		
		[Column(Storage="_FECHA_MODIFICACION", DbType="DateTime")]
		[DataMember(Order=20)]
		public System.Nullable<System.DateTime> FECHA_MODIFICACION
		{
			get
			{
				return this._FECHA_MODIFICACION;
			}
			set
			{
				if ((this._FECHA_MODIFICACION != value))
				{
					this.SendPropertyChanging();
					this._FECHA_MODIFICACION = value;
					this.SendPropertyChanged("FECHA_MODIFICACION");
				}
			}
		}
		
		[Column(Storage="_REPETICIONES", DbType="Int")]
		[DataMember(Order=21)]
		public System.Nullable<int> REPETICIONES
		{
			get
			{
				return this._REPETICIONES;
			}
			set
			{
				if ((this._REPETICIONES != value))
				{
					this.SendPropertyChanging();
					this._REPETICIONES = value;
					this.SendPropertyChanged("REPETICIONES");
				}
			}
		}
		
		/// <summary>
		/// Keeps both sides of the relation and the foreign key consistent. The old SALA drops this
		/// log from its collection, the new SALA adds it, and ID_SALA follows the new entity.
		/// </summary>
		[Association(Name="SALA_LOG_OPERACIONES_SALAS", Storage="_SALA", ThisKey="ID_SALA", OtherKey="ID_SALA", IsForeignKey=true)]
		public SALA SALA
		{
			get
			{
				return this._SALA.Entity;
			}
			set
			{
				SALA previousValue = this._SALA.Entity;
				// The body also runs when nothing has been loaded yet, even if value equals the
				// current Entity. An initial assignment of null therefore still marks the
				// association as assigned and sets ID_SALA to 0.
				if (((previousValue != value) 
							|| (this._SALA.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The Entity is cleared before calling Remove on the old collection, so
						// any reciprocal code that runs during the removal sees this log as
						// already detached.
						this._SALA.Entity = null;
						previousValue.LOG_OPERACIONES_SALAS.Remove(this);
					}
					this._SALA.Entity = value;
					if ((value != null))
					{
						value.LOG_OPERACIONES_SALAS.Add(this);
						// The key is copied from the new SALA. If that SALA is itself new, its
						// ID_SALA is whatever it holds until its own insert.
						this._ID_SALA = value.ID_SALA;
					}
					else
					{
						// Assigning null resets the key to 0 rather than leaving the old room id
						// behind.
						this._ID_SALA = default(int);
					}
					this.SendPropertyChanged("SALA");
				}
			}
		}
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				// Raised only when a listener is subscribed, always with the shared empty-name
				// arguments.
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			// The handler is copied to a local first, so a listener that unsubscribes between the
			// null check and the call cannot cause a null invocation.
			System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void Initialize()
		{
			// Puts the EntityRef back to its default state: nothing loaded or assigned, with no
			// deferred source.
			this._SALA = default(EntityRef<SALA>);
		}

		/// <summary>
		/// Runs before DataContract deserialization fills the fields. Without it, _SALA would never
		/// be initialized on deserialized copies, because no constructor runs.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing()]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void OnDeserializing(StreamingContext context)
		{
			this.Initialize();
		}
	}

    /// <summary>
    /// Plain copy of an EDIFICIO row, filled by MapeadorEdificio, including the nested time zone
    /// data.
    /// </summary>
    public class DatoEdificio
    {
        public int ID_EDIFICIO { get; set; }
        public int ID_PAIS { get; set; }
        public string DESC_EDIFICIO { get; set; }
        public string DIRECCION { get; set; }
        public bool BAJA { get; set; }
        public int ID_TIME_ZONE { get; set; }
        public Nullable<int> REPETICION_VECES { get; set; }
        public Nullable<int> REPETICION_DIAS { get; set; }
        public DatoTimeZone TIME_ZONE { get; set; }
    }

    /// <summary>
    /// Plain country data together with its provinces as an array.
    /// </summary>
    public class DatoPais
    {
        public DatoProvincia[] PAIS_PROVINCIA { get; set; }
        public int ID_PAIS { get; set; }
        public string DESC_PAIS { get; set; }
    }

    /// <summary>
    /// Plain person data. PERSONA_PUESTO holds the person's positions as an array.
    /// </summary>
    public class DatoPersona
    {
        public DatoPersonaPuesto[] PERSONA_PUESTO { get; set; }
        public int ID_PERSONA { get; set; }
        public string NIF { get; set; }
        public string NOMBRE { get; set; }
        public string EMAIL { get; set; }
        public string APELLIDO1 { get; set; }
        public string APELLIDO2 { get; set; }
        public bool ACTIVO { get; set; }
        public int PROCEDENCIA { get; set; }
        public string EMAIL_ALTERNATIVO { get; set; }
        public string TELEFONO_ALTERNATIVO { get; set; }
        public string FAX_ALTERNATIVO { get; set; }
        public int ID_PERSONA_GESUSU { get; set; }
    }

    /// <summary>
    /// Plain data for one position of a person, with its own address and contact numbers.
    /// </summary>
    public class DatoPersonaPuesto
    {
        public int ID_PERSONA { get; set; }
        public int ID_PERSONA_PUESTO { get; set; }
        public int ID_PUESTO { get; set; }
        public int PROCEDENCIA { get; set; }
        public bool PRINCIPAL { get; set; }
        public bool VISUALIZAR { get; set; }
        public int ID_EMPRESA { get; set; }
        public int ID_AREA { get; set; }
        public string DIRECCION { get; set; }
        public int ID_PAIS { get; set; }
        public int ID_PAIS_PROVINCIA { get; set; }
        public string COD_POSTAL { get; set; }
        public string TELEFONO { get; set; }
        public string EXT_TELEFONO { get; set; }
        public string MOVIL { get; set; }
        public string EXT_MOVIL { get; set; }
        public string FAX { get; set; }
        public string EXT_FAX { get; set; }
    }

    public class DatoProvincia
    {
        public int ID_PAIS { get; set; }
        public int ID_PAIS_PROVINCIA { get; set; }
        public string DESC_PROVINCIA { get; set; }
    }

    /// <summary>
    /// Plain data for a booking's convocation and its attendees, filled by
    /// MapeadorReservaConvocatoria.
    /// </summary>
    public class DatoReservaConvocatoria
    {
        public DatoReservaConvocatoria()
        {
            // The list starts empty rather than null, so mappers can call Add straight away and
            // callers can enumerate without a null check.
            RESERVA_CONVOCATORIA_ASISTENTE = new List<DatoReservaConvocatoriaAsistente>();
        }

        public int ID_RESERVA { get; set; }

        public string ID_CONVOCATORIA { get; set; }

        public List<DatoReservaConvocatoriaAsistente> RESERVA_CONVOCATORIA_ASISTENTE { get; set; }
    }

    public class DatoReservaConvocatoriaAsistente
    {
        public int ID_RESERVA { get; set; }

        public string EMAIL_ASISTENTE { get; set; }

        public string NOMBRE_ASISTENTE { get; set; }
    }

    /// <summary>
    /// Plain data for one repetition of a booking, keyed by ID_RESERVA plus ID_REPETICION, with its
    /// own date, times, room and state.
    /// </summary>
    public class DatoReservaRepeticion
    {
        public DatoReservaRepeticion()
        {
            // Both child lists start empty so they can be filled with Add without a null check.
            RESERVA_REPETICION_CONVOCATORIA_ASISTENTE = new List<DatoReservaRepeticionConvocatoriaAsistente>();
            RESERVA_REPETICION_TIPO_RECURSO = new List<DatoReservaRepeticionTipoRecurso>();
        }

        public int ID_RESERVA { get; set; }

        public int ID_REPETICION { get; set; }

        public DateTime FECHA { get; set; }

        public TimeSpan HORA_INI { get; set; }

        public TimeSpan HORA_FIN { get; set; }

        public int ID_SALA { get; set; }

        /// <summary>
        /// A single-character state code whose values are not defined in this file.
        /// </summary>
        public char ESTADO { get; set; }

        public List<DatoReservaRepeticionConvocatoriaAsistente> RESERVA_REPETICION_CONVOCATORIA_ASISTENTE { get; set; }

        public List<DatoReservaRepeticionTipoRecurso> RESERVA_REPETICION_TIPO_RECURSO { get; set; }

        public DatoSala SALA { get; set; }
    }

    public class DatoReservaRepeticionConvocatoriaAsistente
    {
        public int ID_RESERVA { get; set; }

        public int ID_REPETICION { get; set; }

        public string EMAIL_ASISTENTE { get; set; }

        public string NOMBRE_ASISTENTE { get; set; }
    }

    /// <summary>
    /// Links one repetition to one resource type. GESTIONADO is a per-link flag.
    /// </summary>
    public class DatoReservaRepeticionTipoRecurso
    {
        public DatoReservaRepeticionTipoRecurso() {} 

        public int ID_RESERVA { get; set; }

        public int ID_REPETICION { get; set; }

        public int ID_TIPO_RECURSO { get; set; }

        public bool GESTIONADO { get; set; }

        public DatoTipoRecurso TIPO_RECURSO { get; set; }
    }

    /// <summary>
    /// Links a booking to a resource type, with the resource type data optionally nested.
    /// </summary>
    public class DatoReservaTipoRecurso
    {
        public int ID_RESERVA { get; set; }

        public int ID_TIPO_RECURSO { get; set; }

        public DatoTipoRecurso TIPO_RECURSO { get; set; }
    }

    /// <summary>
    /// Links a room to a resource type together with a contact email for that pairing.
    /// </summary>
    public class DatoSalaTipoRecurso
    {
        public int ID_SALA { get; set; }

        public int ID_TIPO_RECURSO { get; set; }

        public string EMAIL_RESPONSABLE { get; set; }
    }

    /// <summary>
    /// Plain time zone data as stored, including its VTIMEZONE text.
    /// </summary>
    public class DatoTimeZone
    {
        public int ID_TIME_ZONE { get; set; }
        public string DESC_TIME_ZONE { get; set; }
        public string VTIMEZONE { get; set; }
    }

    public class DatoTipoRecurso
    {
        public int ID_TIPO_RECURSO { get; set; }
        public string DESC_TIPO_RECURSO { get; set; }
        public bool BAJA { get; set; }
    }

    /// <summary>
    /// Writes operation log rows. GuardarDatosLOG builds a row from booking data, and guardar
    /// persists any prepared row.
    /// </summary>
    public class LogOperacionesSalas
    {
        public LogOperacionesSalas() { }

        /// <summary>
        /// Inserts one log row in its own data context within a TransactionScope. A failed submit
        /// leaves nothing committed. Known SQL errors become BusinessException with a resource
        /// message, and every other failure is wrapped in Exception naming this method.
        /// </summary>
        public void guardar(LOG_OPERACIONES_SALAS log)
        {
            // The scope is created before the data context opens its connection, so that
            // connection enlists in this ambient transaction during SubmitChanges.
            TransactionScope transaccion = new TransactionScope(); // Creamos el objeto de transacción
            try
            {
                // Needs a "conex" entry in the configuration connection strings. If that entry is
                // missing, the lookup fails and the general catch below wraps the error.
                DataLinqDataContext dc = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                dc.LOG_OPERACIONES_SALAS.InsertOnSubmit(log);
                // The writer receives the SQL text that LINQ to SQL emits during SubmitChanges,
                // because Log is set before the submit.
                System.IO.StringWriter sw = new System.IO.StringWriter();
                dc.Log = sw;
                dc.SubmitChanges(); //Guarda los datos
                transaccion.Complete(); // Mediante el método Complete(), damos por concluida la transacción
                transaccion.Dispose();// Cerramos la transacción
                // Nulling the reference after Dispose stops the finally block from disposing the
                // scope a second time on the success path.
                transaccion = null;
            }
            catch (System.Data.SqlClient.SqlException sqlError)
            {
                // Each listed SQL Server error number maps to its own BusinessException message.
                // Any other SqlException is rethrown as Exception carrying the method name, the
                // server message and the original error as inner exception.
                if (sqlError.Number == 547)
                    throw new BusinessException(Resource.Err_547_Grabar);
                if (sqlError.Number == 2627)
                    throw new BusinessException(Resource.Err_2627);
                if (sqlError.Number == 2601)
                    throw new BusinessException(Resource.Err_2601_Mail);

                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". " + sqlError.Message, sqlError);
            }
            catch (BusinessException e) { throw e; }
            catch (Exception e)
            {
                // Non-SQL failures are wrapped with the method name "guardar" and keep the
                // original exception as inner.
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ".", e);
            }
            finally
            {
                // Reached with a live scope only when an exception occurred before Complete.
                // Disposing an uncompleted TransactionScope rolls the insert back.
                if (transaccion != null)
                    transaccion.Dispose();
            }
        }

        /// <summary>
        /// Builds a snapshot of booking idReserva, repetition idRepeticion, and stores it through
        /// guardar. The booking row must exist. Every failure, including a BusinessException raised
        /// by guardar, is rethrown here as a plain Exception with the original as inner exception.
        /// </summary>
        public void GuardarDatosLOG(int idReserva, int idRepeticion, bool operacion, DateTime fecha, string usuario_sesion)
        {
            try
            {
                // This context is used only for reads. guardar opens a second context for the
                // insert, so the new entity is never attached here.
                DataLinqDataContext dc = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                LOG_OPERACIONES_SALAS log = new LOG_OPERACIONES_SALAS();

                // Placeholder only. The identity comes from the database on insert.
                log.ID_LOG_OPERACION = 0;
                log.USUARIO_OPERACION = usuario_sesion;
                // The operation timestamp is the server's local time, not UTC.
                log.FECHA_OPERACION = DateTime.Now;
                log.OPERACION = operacion;

                // When no booking matches, reser is null and the first field read below throws.
                // The catch at the end then wraps that error.
                RESERVA reser = dc.RESERVA.Where(registros => registros.ID_RESERVA == idReserva).FirstOrDefault();

                // FECHA comes from the caller, while times, description, observations and room
                // come from the parent booking row, not from the repetition.
                log.FECHA = fecha;
                log.HORA_INI = reser.HORA_INI;
                log.HORA_FIN = reser.HORA_FIN;
                log.DESCRIPCION = reser.DESCRIPCION;
                log.OBSERVACIONES = reser.OBSERVACIONES;
                // Direct key assignment is allowed here because this new log has never had SALA
                // loaded or assigned.
                log.ID_SALA = reser.ID_SALA;
                string stringConvocados = string.Empty;
                // The attendees of this repetition of the booking are listed. For attendees A and
                // B the result is "A; B; ". With no attendees the result is an empty string, not
                // null.
                foreach (RESERVA_REPETICION_CONVOCATORIA_ASISTENTE asistente in dc.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Where(x => x.ID_RESERVA == idReserva && x.ID_REPETICION == idRepeticion))
                {
                    stringConvocados = stringConvocados + asistente.NOMBRE_ASISTENTE + "; ";
                }
                string stringRecursos = string.Empty;
                // Resources are filtered by both booking and repetition, like the attendees above.
                foreach (RESERVA_REPETICION_TIPO_RECURSO tiporecurso in dc.RESERVA_REPETICION_TIPO_RECURSO.Where(x => x.ID_RESERVA == idReserva && x.ID_REPETICION == idRepeticion))
                {
                    // Runs one extra query per resource row to fetch its description. First throws
                    // when no TIPO_RECURSO matches. For two resource types X and Y the result is
                    // "X; Y; ", and with none it is an empty string.
                    stringRecursos = stringRecursos + dc.TIPO_RECURSO.Where(y => y.ID_TIPO_RECURSO == tiporecurso.ID_TIPO_RECURSO).First().DESC_TIPO_RECURSO + "; ";
                }
                log.CONVOCADOS = stringConvocados;
                log.RECURSOS = stringRecursos;

                // Requester and petitioner data are copied from the booking. Both email columns
                // are NOT NULL, so a null value in the booking makes the insert in guardar fail.
                log.NOMBRE_SOLICITANTE = reser.NOMBRE_SOLICITANTE;
                log.EMAIL_SOLICITANTE = reser.EMAIL_SOLICITANTE;
                log.NOMBRE_PETICIONARIO = reser.NOMBRE_PETICIONARIO;
                log.EMAIL_PETICIONARIO = reser.EMAIL_PETICIONARIO;

                // The creation and modification audit fields of the booking are copied as they
                // are. USUARIO_OPERACION and FECHA_OPERACION record who wrote this log entry and
                // when.
                log.USUARIO_CREADOR = reser.USUARIO_CREADOR;
                log.FECHA_CREACION = reser.FECHA_CREACION;
                log.USUARIO_MODIFICACION = reser.USUARIO_MODIFICACION;
                log.FECHA_MODIFICACION = reser.FECHA_MODIFICACION;

                log.REPETICIONES = reser.REPETICIONES;

                // The insert happens in its own context and transaction. Nothing read above is
                // locked or re-read inside that transaction.
                guardar(log);
            }
            catch (Exception ex)
            {
                // A BusinessException from guardar also lands here, so callers receive it wrapped
                // as an inner exception, not as its own type.
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

    }

    /// <summary>
    /// Copies one repetition attendee row field by field into its plain data counterpart.
    /// </summary>
    internal class MapeadorDatoReservaRepeticionConvocatoriaAsistente
    {
        public DatoReservaRepeticionConvocatoriaAsistente cargaReservaRepeticionConvocatoriaAsistente(RESERVA_REPETICION_CONVOCATORIA_ASISTENTE repeticionConvocatoriaAsistente)
        {
            DatoReservaRepeticionConvocatoriaAsistente datoRepeticionConvocatoriaAsistente = new DatoReservaRepeticionConvocatoriaAsistente()
            {
                EMAIL_ASISTENTE = repeticionConvocatoriaAsistente.EMAIL_ASISTENTE,
                ID_REPETICION = repeticionConvocatoriaAsistente.ID_REPETICION,
                ID_RESERVA = repeticionConvocatoriaAsistente.ID_RESERVA,
                NOMBRE_ASISTENTE = repeticionConvocatoriaAsistente.NOMBRE_ASISTENTE
            };

            return datoRepeticionConvocatoriaAsistente;
        }
    }

    internal class MapeadorEdificio
    {
        /// <summary>
        /// Copies every scalar column of the building. The time zone is converted by
        /// MapeadorTimeZone.cargarTimeZone, so that mapper decides the result when the building has
        /// no TIME_ZONE.
        /// </summary>
        public DatoEdificio cargaEdificio(EDIFICIO edificoActual)
        {
            MapeadorTimeZone mapeadorTimeZone = new MapeadorTimeZone();
            DatoEdificio datoEdificio = new DatoEdificio();
            datoEdificio.BAJA = edificoActual.BAJA;
            datoEdificio.DESC_EDIFICIO = edificoActual.DESC_EDIFICIO;
            datoEdificio.DIRECCION = edificoActual.DIRECCION;
            datoEdificio.ID_EDIFICIO = edificoActual.ID_EDIFICIO;
            datoEdificio.ID_PAIS = edificoActual.ID_PAIS;
            datoEdificio.ID_TIME_ZONE = edificoActual.ID_TIME_ZONE;
            datoEdificio.REPETICION_DIAS = edificoActual.REPETICION_DIAS;
            datoEdificio.REPETICION_VECES = edificoActual.REPETICION_VECES;
            datoEdificio.TIME_ZONE = mapeadorTimeZone.cargarTimeZone(edificoActual.TIME_ZONE);
            return datoEdificio;
        }
    }

    public class MapeadorReservaConvocatoria
    {
        /// <summary>
        /// Returns null for a null input. Otherwise it builds the convocation and maps each of its
        /// attendees through MapeadorReservaConvocatoriaAsistente, keeping the source order.
        /// </summary>
        public DatoReservaConvocatoria cargaReservaConvocatoria(RESERVA_CONVOCATORIA reservaConvocatoriaActual)
        {
            DatoReservaConvocatoria reservaConvocatoria = null;

            if (reservaConvocatoriaActual != null)
            {
                reservaConvocatoria = new DatoReservaConvocatoria()
                {
                    ID_CONVOCATORIA = reservaConvocatoriaActual.ID_CONVOCATORIA,
                    ID_RESERVA = reservaConvocatoriaActual.ID_RESERVA,
                };

                MapeadorReservaConvocatoriaAsistente mapeadorReservaConvocatoriaAsistente = new MapeadorReservaConvocatoriaAsistente();
                // The target list already exists from the DatoReservaConvocatoria constructor, so
                // each mapped attendee is added directly. A convocation with no attendees yields
                // an empty list.
                foreach (RESERVA_CONVOCATORIA_ASISTENTE reservaConvocatoriaAsistenteActual in reservaConvocatoriaActual.RESERVA_CONVOCATORIA_ASISTENTE)
                {
                    reservaConvocatoria.RESERVA_CONVOCATORIA_ASISTENTE.Add(mapeadorReservaConvocatoriaAsistente.cargaReservaConvocatoriaAsistente(reservaConvocatoriaAsistenteActual));
                }
            }

            return reservaConvocatoria;
        }
    }

    public class MapeadorReservaConvocatoriaAsistente
    {
        /// <summary>
        /// Copies the booking id, email and name of one attendee. Unlike the repetition variant,
        /// this data class has no repetition id.
        /// </summary>
        public DatoReservaConvocatoriaAsistente cargaReservaConvocatoriaAsistente(RESERVA_CONVOCATORIA_ASISTENTE ReservaConvocatoriaAsistenteActual)
        {
            DatoReservaConvocatoriaAsistente reservaConvocatoriaAsistente = new DatoReservaConvocatoriaAsistente()
            {
                ID_RESERVA = ReservaConvocatoriaAsistenteActual.ID_RESERVA,
                EMAIL_ASISTENTE = ReservaConvocatoriaAsistenteActual.EMAIL_ASISTENTE,
                NOMBRE_ASISTENTE = ReservaConvocatoriaAsistenteActual.NOMBRE_ASISTENTE
            };

            return reservaConvocatoriaAsistente;
        }
    }
}
