/*
 * Maps the dbo.SALA table as a LINQ to SQL entity that raises change notifications and serializes
 * as a data contract, and adds the room's load, save, delete and listing logic on top of it.
 * Obtener looks a row up and hands it, with this instance, to Comun.RellenaPropiedadesObjeto.
 * Guardar runs Validar and then updates or inserts the row inside a TransactionScope. Borrar
 * deletes the room with its preferences and resource types, and falls back to Baja when the room
 * is still referenced. Baja flags BAJA, drops preferences and calls MandarCorreoBajaSala to send
 * cancellations for today's and later repetitions. Static queries list rooms, and
 * ListarSalasDisponibles builds per-room occupancy from the Graph calendar through ClienteGraph or
 * from RESERVA_REPETICION rows; the serializing flag, the child EntitySets and the lazily built
 * Graph settings are the state the members share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Data;
using Avalora.ExceptionManagement;
using System.Text;
using System.Configuration;
using Avalora.Email;
using System.Net.Mail;
using System.Web;
using RALVAVEX.GRSalas.BC.Resources;
using Avalora.LOG;
using System.Transactions;
using System.Reflection;
using RALVAVEX.GRSalas.BC.WSRalvavexBuscador;
using RALVAVEX.GraphService;
using RALVAVEX.DTO;


namespace RALVAVEX.GRSalas.BC
{
	/// <summary>
	/// One object is one dbo.SALA row. The column and association attributes let a
	/// DataLinqDataContext track it, and the DataMember orders fix the serialized layout. An
	/// instance created with new is not tracked by any context, so Guardar copies its values onto a
	/// row the context does track, or onto a fresh SALA that it inserts.
	/// </summary>
	[Table(Name="dbo.SALA")]
	[DataContract()]
	public class SALA : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared args with an empty property name, reused by every SendPropertyChanging call.
		/// Listeners of PropertyChanging therefore learn that the object is about to change, but
		/// never which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Primary key filled by the database identity. AutoSync.OnInsert writes the generated
		/// value back after SubmitChanges, and Guardar relies on that to hand the new key to the
		/// caller.
		/// </summary>
		private int _ID_SALA;
		
		private string _DESC_SALA;
		
		/// <summary>
		/// Foreign key to EDIFICIO. The EDIFICIO setter keeps it in step by writing this field
		/// directly.
		/// </summary>
		private int _ID_EDIFICIO;
		
		private string _UBICACION;
		
		/// <summary>
		/// Single-character room type. The char default '\0' means unset, and Validar rejects it.
		/// </summary>
		private char _TIPO_SALA;
		
		private string _EMAIL_RESPONSABLE;
		
		private bool _RESERVABLE;
		
		private bool _RESERVABLE_FIN_DE_SEMANA;
		
		private bool _VIDEOCONFERENCIA;
		
		private bool _AUDIOVISUAL;
		
		private int _CAPACIDAD;
		
		/// <summary>
		/// Deregistration flag. Baja sets it to true, and most listing methods return only rows
		/// where it is false.
		/// </summary>
		private bool _BAJA;
		
		private string _OBSERVACIONES;
		
	/// <summary>
	/// Mapped with UpdateCheck.Never, so the image takes no part in the optimistic concurrency
	/// check when the row is updated.
	/// </summary>
	private System.Data.Linq.Binary _IMAGEN;
		
		private System.Nullable<int> _REPETICION_VECES;
		
		private System.Nullable<int> _REPETICION_DIAS;
		
		/// <summary>
		/// Mailbox of the room in the calendar service. A non-empty value makes
		/// ListarSalasDisponibles read occupancy from the Graph calendar instead of from
		/// RESERVA_REPETICION.
		/// </summary>
		private string _CUENTA_OFFICE;
		
		private string _LOGIN_CUENTA;
		
		/// <summary>
		/// The account fields are plain mapped columns. On update, Guardar turns an empty string in
		/// any of them into null before storing it.
		/// </summary>
		private string _PASS_CUENTA;

        private string _PASS_CUENTA2;
		
		/// <summary>
		/// Child collections joined on ID_SALA. Initialize creates them with attach and detach
		/// callbacks that keep each child's SALA reference pointing at this room.
		/// </summary>
		private EntitySet<PREFERENCIAS> _PREFERENCIAS;
		
		private EntitySet<RESERVA_REPETICION> _RESERVA_REPETICION;
		
		private EntitySet<SALA_TIPO_RECURSO> _SALA_TIPO_RECURSO;
		
		private EntitySet<RESERVA> _RESERVA;

        private EntitySet<LOG_OPERACIONES_SALAS> _LOG_OPERACIONES_SALAS;

		/// <summary>
		/// Reference to the owning building. Its default value means nothing has been loaded or
		/// assigned yet, which is the state the ID_EDIFICIO setter checks.
		/// </summary>
		private EntityRef<EDIFICIO> _EDIFICIO;

        /// <summary>
        /// True only between OnSerializing and OnSerialized. While it is set, the association
        /// getters return null for sets that were never loaded.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool serializing;
	
		/// <summary>
		/// Creates the child EntitySets. Without this call the association getters and setters
		/// would dereference null fields.
		/// </summary>
		public SALA()
		{
			this.Initialize();
		}
		
		/// <summary>
		/// Identity key. Guardar, Borrar and Baja find the stored row by this value, so it must be
		/// set before they run on an existing room.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_SALA", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        [DataMember(Order = 1)]
        public int ID_SALA
		{
			get
			{
				return this._ID_SALA;
			}
			set
			{
				// Every mapped setter follows this order. It returns early when the value is
				// unchanged, raises PropertyChanging before the field changes so a tracking
				// context can keep the old state, and then assigns and raises PropertyChanged with
				// the property name. Assigning an equal value raises nothing and does not mark the
				// row as modified.
				if ((this._ID_SALA != value))
				{
					this.SendPropertyChanging();
					this._ID_SALA = value;
					this.SendPropertyChanged("ID_SALA");
				}
			}
		}
		
		/// <summary>
		/// Required room name. Validar rejects an empty string, and Obtener(string) searches by
		/// exact equality on it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DESC_SALA", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
        [DataMember(Order = 2)]
        public string DESC_SALA
		{
			get
			{
				return this._DESC_SALA;
			}
			set
			{
				if ((this._DESC_SALA != value))
				{
					this.SendPropertyChanging();
					this._DESC_SALA = value;
					this.SendPropertyChanged("DESC_SALA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_EDIFICIO", DbType="Int NOT NULL")]
        [DataMember(Order = 3)]
        public int ID_EDIFICIO
		{
			get
			{
				return this._ID_EDIFICIO;
			}
			set
			{
				if ((this._ID_EDIFICIO != value))
				{
					// Once EDIFICIO has been loaded or assigned, the key can only change through
					// the EDIFICIO property. Changing the number directly throws
					// ForeignKeyReferenceAlreadyHasValueException, so the key and the reference
					// cannot disagree.
					if (this._EDIFICIO.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ID_EDIFICIO = value;
					this.SendPropertyChanged("ID_EDIFICIO");
				}
			}
		}
		
		/// <summary>
		/// Free-text location of up to 150 characters, copied unchanged by Guardar.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UBICACION", DbType="NVarChar(150)")]
        [DataMember(Order = 4)]
        public string UBICACION
		{
			get
			{
				return this._UBICACION;
			}
			set
			{
				if ((this._UBICACION != value))
				{
					this.SendPropertyChanging();
					this._UBICACION = value;
					this.SendPropertyChanged("UBICACION");
				}
			}
		}
		
		/// <summary>
		/// Mapped to NChar(1). Validar only checks that it is not '\0'.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TIPO_SALA", DbType="NChar(1) NOT NULL")]
        [DataMember(Order = 5)]
        public char TIPO_SALA
		{
			get
			{
				return this._TIPO_SALA;
			}
			set
			{
				if ((this._TIPO_SALA != value))
				{
					this.SendPropertyChanging();
					this._TIPO_SALA = value;
					this.SendPropertyChanged("TIPO_SALA");
				}
			}
		}
		
		/// <summary>
		/// Address of the person responsible for the room. ListarSalaUsuarioResponsable matches it
		/// by plain equality.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EMAIL_RESPONSABLE", DbType="NVarChar(250)")]
        [DataMember(Order = 6)]
        public string EMAIL_RESPONSABLE
		{
			get
			{
				return this._EMAIL_RESPONSABLE;
			}
			set
			{
				if ((this._EMAIL_RESPONSABLE != value))
				{
					this.SendPropertyChanging();
					this._EMAIL_RESPONSABLE = value;
					this.SendPropertyChanged("EMAIL_RESPONSABLE");
				}
			}
		}
		
		/// <summary>
		/// Only rooms with this set to true appear in ListarSalaUsuarioResponsable,
		/// ListarSalasEdificio and both ListarSalasDisponibles overloads.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RESERVABLE", DbType="Bit NOT NULL")]
        [DataMember(Order = 7)]
        public bool RESERVABLE
		{
			get
			{
				return this._RESERVABLE;
			}
			set
			{
				if ((this._RESERVABLE != value))
				{
					this.SendPropertyChanging();
					this._RESERVABLE = value;
					this.SendPropertyChanged("RESERVABLE");
				}
			}
		}
		
		/// <summary>
		/// Copied by Guardar on both update and insert; none of the queries here filter on it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RESERVABLE_FIN_DE_SEMANA", DbType="Bit NOT NULL")]
        [DataMember(Order = 8)]
        public bool RESERVABLE_FIN_DE_SEMANA
		{
			get
			{
				return this._RESERVABLE_FIN_DE_SEMANA;
			}
			set
			{
				if ((this._RESERVABLE_FIN_DE_SEMANA != value))
				{
					this.SendPropertyChanging();
					this._RESERVABLE_FIN_DE_SEMANA = value;
					this.SendPropertyChanged("RESERVABLE_FIN_DE_SEMANA");
				}
			}
		}
		
		/// <summary>
		/// ListarSalasEdificio and the Graph-aware ListarSalasDisponibles filter on this whenever
		/// their filtroVideoconferencia argument is not null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VIDEOCONFERENCIA", DbType="Bit NOT NULL")]
        [DataMember(Order = 9)]
        public bool VIDEOCONFERENCIA
		{
			get
			{
				return this._VIDEOCONFERENCIA;
			}
			set
			{
				if ((this._VIDEOCONFERENCIA != value))
				{
					this.SendPropertyChanging();
					this._VIDEOCONFERENCIA = value;
					this.SendPropertyChanged("VIDEOCONFERENCIA");
				}
			}
		}
		
		/// <summary>
		/// Optional filter in the same queries, driven by filtroAudiovisual.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AUDIOVISUAL", DbType="Bit NOT NULL")]
        [DataMember(Order = 10)]
        public bool AUDIOVISUAL
		{
			get
			{
				return this._AUDIOVISUAL;
			}
			set
			{
				if ((this._AUDIOVISUAL != value))
				{
					this.SendPropertyChanging();
					this._AUDIOVISUAL = value;
					this.SendPropertyChanged("AUDIOVISUAL");
				}
			}
		}
		
		/// <summary>
		/// Must be greater than zero for Validar to pass. ListarSalasDisponibles copies it into the
		/// result when the booking is new.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CAPACIDAD", DbType="Int NOT NULL")]
        [DataMember(Order = 11)]
        public int CAPACIDAD
		{
			get
			{
				return this._CAPACIDAD;
			}
			set
			{
				if ((this._CAPACIDAD != value))
				{
					this.SendPropertyChanging();
					this._CAPACIDAD = value;
					this.SendPropertyChanged("CAPACIDAD");
				}
			}
		}
		
		/// <summary>
		/// Guardar compares the stored value with this one, and only a change from false to true
		/// triggers Baja.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BAJA", DbType="Bit NOT NULL")]
        [DataMember(Order = 12)]
        public bool BAJA
		{
			get
			{
				return this._BAJA;
			}
			set
			{
				if ((this._BAJA != value))
				{
					this.SendPropertyChanging();
					this._BAJA = value;
					this.SendPropertyChanged("BAJA");
				}
			}
		}
		
		/// <summary>
		/// Unbounded text, copied as is by Guardar.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OBSERVACIONES", DbType="NVarChar(MAX)")]
        [DataMember(Order = 13)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IMAGEN", DbType="Image", UpdateCheck=UpdateCheck.Never)]
        [DataMember(Order = 14)]
     public System.Data.Linq.Binary IMAGEN
		{
			get
			{
				return this._IMAGEN;
			}
			set
			{
				if ((this._IMAGEN != value))
				{
					this.SendPropertyChanging();
					this._IMAGEN = value;
					this.SendPropertyChanged("IMAGEN");
				}
			}
		}
		
		/// <summary>
		/// Nullable repetition settings that Guardar copies as they are; a null value stores NULL
		/// in the column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_REPETICION_VECES", DbType="Int")]
        [DataMember(Order = 15)]
        public System.Nullable<int> REPETICION_VECES
		{
			get
			{
				return this._REPETICION_VECES;
			}
			set
			{
				if ((this._REPETICION_VECES != value))
				{
					this.SendPropertyChanging();
					this._REPETICION_VECES = value;
					this.SendPropertyChanged("REPETICION_VECES");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_REPETICION_DIAS", DbType="Int")]
        [DataMember(Order = 16)]
        public System.Nullable<int> REPETICION_DIAS
		{
			get
			{
				return this._REPETICION_DIAS;
			}
			set
			{
				if ((this._REPETICION_DIAS != value))
				{
					this.SendPropertyChanging();
					this._REPETICION_DIAS = value;
					this.SendPropertyChanged("REPETICION_DIAS");
				}
			}
		}
		
		/// <summary>
		/// Up to 80 characters. ListarEmailSalas365 returns the non-empty values of active rooms,
		/// and ListarSalas365 returns the text before the '@'.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CUENTA_OFFICE", DbType="NVARCHAR(80)")]
        [DataMember(Order = 17)]
        public string CUENTA_OFFICE
		{
			get
			{
				return this._CUENTA_OFFICE;
			}
			set
			{
				if ((this._CUENTA_OFFICE != value))
				{
					this.SendPropertyChanging();
					this._CUENTA_OFFICE = value;
					this.SendPropertyChanged("CUENTA_OFFICE");
				}
			}
		}
		
		/// <summary>
		/// ListarSalas365 and ListarSalas365DESC pick rooms by a non-empty value in this column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LOGIN_CUENTA", DbType="NVARCHAR(120)")]
        [DataMember(Order = 18)]
        public string LOGIN_CUENTA
		{
			get
			{
				return this._LOGIN_CUENTA;
			}
			set
			{
				if ((this._LOGIN_CUENTA != value))
				{
					this.SendPropertyChanging();
					this._LOGIN_CUENTA = value;
					this.SendPropertyChanged("LOGIN_CUENTA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PASS_CUENTA", DbType="NVARCHAR(120)")]
        [DataMember(Order = 19)]
        public string PASS_CUENTA
		{
			get
			{
				return this._PASS_CUENTA;
			}
			set
			{
				if ((this._PASS_CUENTA != value))
				{
					this.SendPropertyChanging();
					this._PASS_CUENTA = value;
					this.SendPropertyChanged("PASS_CUENTA");
				}
			}
		}

        /// <summary>
        /// Second credential column, handled by Guardar exactly like PASS_CUENTA.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_PASS_CUENTA2", DbType = "NVARCHAR(120)")]
        [DataMember(Order = 20)]
        public string PASS_CUENTA2
        {
            get
            {
                return this._PASS_CUENTA2;
            }
            set
            {
                if ((this._PASS_CUENTA2 != value))
                {
                    this.SendPropertyChanging();
                    this._PASS_CUENTA2 = value;
                    this.SendPropertyChanged("PASS_CUENTA2");
                }
            }
        }
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SALA_PREFERENCIAS", Storage="_PREFERENCIAS", ThisKey="ID_SALA", OtherKey="ID_SALA")]
        [DataMember(Order = 21, EmitDefaultValue = false)]
        public EntitySet<PREFERENCIAS> PREFERENCIAS
		{
			get
			{
                // During serialization a set that was never loaded is reported as null, so
                // EmitDefaultValue = false leaves it out of the output. Enumerating it instead
                // could start a deferred load, or send an empty list that reads as "no children".
                if (serializing && !this._PREFERENCIAS.HasLoadedOrAssignedValues) return null;
				return this._PREFERENCIAS;
			}
			set
			{
				// Assign replaces the set's content with the given items, running the detach
				// callback for removed items and the attach callback for added ones.
				this._PREFERENCIAS.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SALA_RESERVA_REPETICION", Storage="_RESERVA_REPETICION", ThisKey="ID_SALA", OtherKey="ID_SALA")]
        [DataMember(Order = 22, EmitDefaultValue = false)]
        public EntitySet<RESERVA_REPETICION> RESERVA_REPETICION
		{
			get
			{
                if (serializing && !this._RESERVA_REPETICION.HasLoadedOrAssignedValues) return null;
				return this._RESERVA_REPETICION;
			}
			set
			{
				this._RESERVA_REPETICION.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SALA_SALA_TIPO_RECURSO", Storage="_SALA_TIPO_RECURSO", ThisKey="ID_SALA", OtherKey="ID_SALA")]
        [DataMember(Order = 23, EmitDefaultValue = false)]
        public EntitySet<SALA_TIPO_RECURSO> SALA_TIPO_RECURSO
		{
			get
			{
                // Validar and Guardar both null-check this getter, because it returns null for an
                // unloaded set while serialization is running.
                if (serializing && !this._SALA_TIPO_RECURSO.HasLoadedOrAssignedValues) return null;
				return this._SALA_TIPO_RECURSO;
			}
			set
			{
				this._SALA_TIPO_RECURSO.Assign(value);
			}
	}
		
		
	[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SALA_RESERVA", Storage="_RESERVA", ThisKey="ID_SALA", OtherKey="ID_SALA")]
        [DataMember(Order = 24, EmitDefaultValue = false)]
        public EntitySet<RESERVA> RESERVA
		{
			get
			{
                // ExisteRelaciones reads this set. Outside serialization it is never null, because
                // Initialize always creates it.
                if (serializing && !this._RESERVA.HasLoadedOrAssignedValues) return null;
				return this._RESERVA;
			}
			set
			{
				this._RESERVA.Assign(value);
			}
		}

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "SALA_LOG_OPERACIONES_SALAS", Storage = "_LOG_OPERACIONES_SALAS", ThisKey = "ID_SALA", OtherKey = "ID_SALA")]
        [DataMember(Order = 25, EmitDefaultValue = false)]
        public EntitySet<LOG_OPERACIONES_SALAS> LOG_OPERACIONES_SALAS
        {
            get
            {
                // Operation log rows for the room. Neither Borrar nor Baja deletes or changes
                // them.
                if (serializing && !this._LOG_OPERACIONES_SALAS.HasLoadedOrAssignedValues) return null;
                return this._LOG_OPERACIONES_SALAS;
            }
            set
            {
                this._LOG_OPERACIONES_SALAS.Assign(value);
            }
        }
		
		/// <summary>
		/// Building reference that keeps both ends consistent: the room leaves the old building's
		/// SALA set, joins the new one, and ID_EDIFICIO is copied from it. For example, moving from
		/// building 3 to building 5 removes the room from building 3's set, adds it to building 5's
		/// set and sets ID_EDIFICIO to 5. Assigning null sets ID_EDIFICIO to 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="EDIFICIO_SALA", Storage="_EDIFICIO", ThisKey="ID_EDIFICIO", OtherKey="ID_EDIFICIO", IsForeignKey=true)]
        public EDIFICIO EDIFICIO
		{
			get
			{
				return this._EDIFICIO.Entity;
			}
			set
			{
				EDIFICIO previousValue = this._EDIFICIO.Entity;
				// The block also runs when the value is the same but nothing was loaded or
				// assigned yet, so a first assignment, even of null, marks the reference as
				// assigned.
				if (((previousValue != value) 
							|| (this._EDIFICIO.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before the old building's set is updated, so
						// the room already reports no building while Remove runs.
						this._EDIFICIO.Entity = null;
						previousValue.SALA.Remove(this);
					}
					this._EDIFICIO.Entity = value;
					if ((value != null))
					{
						value.SALA.Add(this);
						// Writes the backing field rather than the property, because the property
						// setter would throw now that the reference holds a value.
						this._ID_EDIFICIO = value.ID_EDIFICIO;
					}
					else
					{
						this._ID_EDIFICIO = default(int);
					}
					this.SendPropertyChanged("EDIFICIO");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Does nothing without subscribers; otherwise it passes the shared empty-name args.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Builds new args on every call with the given name, so unlike the changing event,
		/// listeners learn which property changed.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		
		/// <summary>
		/// Called by _PREFERENCIAS when an item is added. It announces a change on the room, then
		/// points the item's SALA back at this room.
		/// </summary>
		private void attach_PREFERENCIAS(PREFERENCIAS entity)
		{
			this.SendPropertyChanging();
			entity.SALA = this;
		}
		
		/// <summary>
		/// Counterpart for removal: announces the change and clears the item's SALA reference.
		/// </summary>
		private void detach_PREFERENCIAS(PREFERENCIAS entity)
		{
			this.SendPropertyChanging();
			entity.SALA = null;
		}
		
		private void attach_RESERVA_REPETICION(RESERVA_REPETICION entity)
		{
			this.SendPropertyChanging();
			entity.SALA = this;
		}
		
		private void detach_RESERVA_REPETICION(RESERVA_REPETICION entity)
		{
			this.SendPropertyChanging();
			entity.SALA = null;
		}
		
		/// <summary>
		/// Guardar's insert path reaches this callback when it assigns a collection to the new
		/// room, which is how the copied resource types end up referring to that room.
		/// </summary>
		private void attach_SALA_TIPO_RECURSO(SALA_TIPO_RECURSO entity)
		{
			this.SendPropertyChanging();
			entity.SALA = this;
		}
		
		private void detach_SALA_TIPO_RECURSO(SALA_TIPO_RECURSO entity)
		{
			this.SendPropertyChanging();
			entity.SALA = null;
		}
		
		private void attach_RESERVA(RESERVA entity)
		{
			this.SendPropertyChanging();
			entity.SALA = this;
		}
		
		private void detach_RESERVA(RESERVA entity)
		{
			this.SendPropertyChanging();
			entity.SALA = null;
		}

        /// <summary>
        /// Log rows use the same attach and detach rule as the other child sets.
        /// </summary>
        private void attach_LOG_OPERACIONES_SALAS(LOG_OPERACIONES_SALAS entity)
        {
            this.SendPropertyChanging();
            entity.SALA = this;
        }

        private void detach_LOG_OPERACIONES_SALAS(LOG_OPERACIONES_SALAS entity)
        {
            this.SendPropertyChanging();
            entity.SALA = null;
        }
		
		/// <summary>
		/// Builds the five child sets with their callbacks and empties the building reference. The
		/// constructor and OnDeserializing both call it, the latter because data contract
		/// deserialization creates the object without running a constructor.
		/// </summary>
		private void Initialize()
		{
			this._PREFERENCIAS = new EntitySet<PREFERENCIAS>(new Action<PREFERENCIAS>(this.attach_PREFERENCIAS), new Action<PREFERENCIAS>(this.detach_PREFERENCIAS));
			this._RESERVA_REPETICION = new EntitySet<RESERVA_REPETICION>(new Action<RESERVA_REPETICION>(this.attach_RESERVA_REPETICION), new Action<RESERVA_REPETICION>(this.detach_RESERVA_REPETICION));
			this._SALA_TIPO_RECURSO = new EntitySet<SALA_TIPO_RECURSO>(new Action<SALA_TIPO_RECURSO>(this.attach_SALA_TIPO_RECURSO), new Action<SALA_TIPO_RECURSO>(this.detach_SALA_TIPO_RECURSO));
			this._RESERVA = new EntitySet<RESERVA>(new Action<RESERVA>(this.attach_RESERVA), new Action<RESERVA>(this.detach_RESERVA));
            this._LOG_OPERACIONES_SALAS = new EntitySet<LOG_OPERACIONES_SALAS>(new Action<LOG_OPERACIONES_SALAS>(attach_LOG_OPERACIONES_SALAS), new Action<LOG_OPERACIONES_SALAS>(detach_LOG_OPERACIONES_SALAS));
			// An empty EntityRef is neither loaded nor assigned, so ID_EDIFICIO can be set freely
			// until EDIFICIO is used.
			this._EDIFICIO = default(EntityRef<EDIFICIO>);
		}

        [global::System.Runtime.Serialization.OnDeserializing()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            this.Initialize();
        }

        [global::System.Runtime.Serialization.OnSerializing()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnSerializing(StreamingContext context)
        {
            // The serializer raises this before writing members. From here until OnSerialized, the
            // association getters hide the sets that were never loaded.
            this.serializing = true;
        }

        [global::System.Runtime.Serialization.OnSerialized()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnSerialized(StreamingContext context)
        {
            // Resets the flag so ordinary code sees the sets again after the object has been
            // written.
            this.serializing = false;
        }


        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public SALA(int id) : this()
        {
            // The chained this() call creates the child sets first. Obtener then loads the row
            // through a new context, and an id with no row leaves the object at its defaults.
            Obtener(id);
    }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public SALA(int id, DataLinqDataContext db) : this()
        {
            // Same load, but through the caller's context, which stays owned and disposed by the
            // caller.
            Obtener(id, db);
        }

        /// <summary>
        /// Obtiene una sala a partir de su nombre
        /// </summary>
        /// <param name="nombre">string que representa el nombre de la sala seleccionada</param>
        /// <returns></returns>
        public void Obtener(string nombre)
        {
            // Opens a new context from the "conex" connection string and takes the first row whose
            // name equals nombre; with no ordering, which of several equal names wins is not
            // defined. When nothing matches, this instance keeps its current values. Any failure
            // is rethrown as a generic Exception carrying the resource message, the method name
            // and the original exception as inner exception.
            try
            { 
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());                

                SALA registro = db.SALA.Where(registros => registros.DESC_SALA == nombre).FirstOrDefault();

                //si encuentra datos
                if (registro != null)
                {
                    Comun.RellenaPropiedadesObjeto(registro, this);
                }               
            }
            catch (Exception ex)
            {
                // GetCurrentMethod().Name yields "Obtener", so the message names the method but
                // does not tell the overloads apart.
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }

        }

        /// <summary>
        /// Looks the row up by primary key in a new context, so at most one row can match.
        /// </summary>
        public void Obtener(int id)
        {
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                SALA registro = db.SALA.Where(registros => registros.ID_SALA == id).FirstOrDefault();

                //si encuentra datos
                if (registro != null)
                {
                    Comun.RellenaPropiedadesObjeto(registro, this);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }

        }

        /// <summary>
        /// Obtiene una sala a partir de id.
        /// </summary>
        /// <param name="id">id de la sala que se desea obtener</param>
        /// <param name="db">contexto de la bse de datos</param>
        /// <returns></returns>
        public void Obtener(int id, DataLinqDataContext db)
        {
            // Uses the caller's context, so the row found is tracked by that context.
            try
            {
                SALA registro = db.SALA.Where(registros => registros.ID_SALA == id).FirstOrDefault();

                //si encuentra datos
                if (registro != null)
                {
                    Comun.RellenaPropiedadesObjeto(registro, this);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }


        }

        #region Propiedades

        /// <summary>
        /// Graph settings cached for this instance; null until configuracionGraph is first read.
        /// </summary>
        private RALVAVEX.DTO.ConfiguracionGraphDTO _configuracionGraphDTO = null;
        private RALVAVEX.DTO.ConfiguracionGraphDTO configuracionGraph
        {
            get
            {
                // Built once per instance from the GraphTenantId, GraphClientId, GraphClientSecret
                // and GraphZonaHoraria app settings. A missing key leaves the matching field null
                // rather than failing here.
                if (_configuracionGraphDTO == null)
                {
                    _configuracionGraphDTO = new RALVAVEX.DTO.ConfiguracionGraphDTO();
                    _configuracionGraphDTO.tenantId = System.Configuration.ConfigurationManager.AppSettings["GraphTenantId"];
                    _configuracionGraphDTO.clientId = System.Configuration.ConfigurationManager.AppSettings["GraphClientId"];
                    _configuracionGraphDTO.clientSecret = System.Configuration.ConfigurationManager.AppSettings["GraphClientSecret"];
                    _configuracionGraphDTO.ZonaHoraria = System.Configuration.ConfigurationManager.AppSettings["GraphZonaHoraria"];
                }
                return _configuracionGraphDTO;
            }
        }

        public InfoSalaDTO RecuperaInfoSala(string _emailSala)
        {
            // Creates a ClienteGraph with this instance's settings on every call and blocks on
            // InfoSala. GetAwaiter().GetResult() rethrows the task's own exception instead of
            // wrapping it in an AggregateException.
            return (new ClienteGraph(configuracionGraph)).InfoSala(_emailSala).GetAwaiter().GetResult();
        }


        /// <summary>
        /// Para avisar si detecta alguna relación que impida la eliminación de una Sala. 
        /// </summary>
        /// <returns></returns>
        public bool ExisteRelaciones()
        {
            // True when the room has any RESERVA or RESERVA_REPETICION rows. Preferences and
            // resource types are not counted, which matches Borrar, since Borrar deletes those
            // itself. Reading the sets may load them from the database when the object is tracked;
            // the null checks cover the serialization window.
            bool existeRelacion = false;

            if (this.RESERVA != null && this.RESERVA.Count > 0)
                existeRelacion = true;

            if (this.RESERVA_REPETICION != null && this.RESERVA_REPETICION.Count > 0)
                existeRelacion = true;

            return existeRelacion;
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Función de validación de datos. 
        /// </summary>
        /// <returns></returns>
        private bool Validar()
        {
            // Collects every failed rule into one HTML list and throws a single BusinessException,
            // so the user sees all problems at once; the method never returns false. For example,
            // an empty name together with capacity 0 produces "<UL><LI>" + Val_Nombre +
            // "</LI><LI>" + Val_Capacidad + "</LI></UL>".
            bool existenErrores = false;
            StringBuilder sErrores = new StringBuilder();

            // Only the empty string is rejected here; a null name does not match this comparison.
            if (this.DESC_SALA == string.Empty)
            {
                // The first failing rule opens the list, and later rules only append items to it.
                if (!existenErrores)
                {
                    existenErrores = true;
                    sErrores.Append("<UL>");
                }

                sErrores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_Nombre + "</LI>");
      }

            if (this.ID_EDIFICIO <= 0)
            {
                if (!existenErrores)
                {
                    existenErrores = true;
                    sErrores.Append("<UL>");
        }

                sErrores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_Edificio + "</LI>");
            }

            // '\0' is the default value of char, so a type that was never assigned fails this
            // check.
            if (this.TIPO_SALA == '\0')
            {
                if (!existenErrores)
                {
                    existenErrores = true;
                    sErrores.Append("<UL>");
                }

                sErrores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_TipoSala + "</LI>");
            }

            if (this.CAPACIDAD <= 0)
            {
                if (!existenErrores)
                {
                    existenErrores = true;
                    sErrores.Append("<UL>");
                }

                sErrores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_Capacidad + "</LI>");
            }


            // The set is null only during serialization; an empty set adds no message.
            if (this.SALA_TIPO_RECURSO != null)
            {
                // The loop stops at the first bad entry, so at most one resource-type message is
                // added. Example: with ids 2, 5, 2, the first entry finds two items with id 2,
                // Val_TipoRecursoSalaRepetido is added and the loop ends.
                foreach (SALA_TIPO_RECURSO tipoRec in this.SALA_TIPO_RECURSO)
                { 
                // An id of zero or less means no resource type was chosen for this entry.
                if (tipoRec.ID_TIPO_RECURSO <= 0)
                {
                    if (!existenErrores)
                    {
                        existenErrores = true;
                        sErrores.Append("<UL>");
                    }

                    sErrores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_TipoRecursoSala + "</LI>");
                    break;
                    }
                    else
                    {
                        // Counts the entries in the same set that have this id. The current entry
                        // counts itself, so a count above one means the id is repeated.
                        int numeroRecurso = this.SALA_TIPO_RECURSO.Where(r => r.ID_TIPO_RECURSO == tipoRec.ID_TIPO_RECURSO).Count();
                        if (numeroRecurso > 1)
                        {
                            if (!existenErrores)
                            {
                                existenErrores = true;
                                sErrores.Append("<UL>");
                            }

                            sErrores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_TipoRecursoSalaRepetido + "</LI>");
                            break;
                        }
                    }
                }
            }
            // The list is closed only when it was opened.
            if (existenErrores)
                sErrores.Append("</UL>");

            // vemos si se han detectado errores 
            if (existenErrores == true)
                throw new BusinessException(sErrores.ToString());

            return true;
        }
 
        /// <summary>
        /// Función que guarda en la base de datos los datos del objeto. 
        /// </summary>
        public void Guardar()
        {
            // Created before any database work, so the update, the resource-type replacement and a
            // possible Baja all run in one ambient transaction. Disposing the scope without
            // Complete rolls that work back.
            TransactionScope oTx = new TransactionScope();

            try
            {
                // Validar either returns true or throws, so the body runs whenever validation
                // passes.
                if (Validar())
                {
                    DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                    // Chooses between update and insert: a stored row with this ID_SALA means
                    // update, and no matching row leads to insert.
                    IQueryable<SALA> registro = db.SALA.Where(registros => registros.ID_SALA == ID_SALA);
                    if (registro.Count() > 0)
                    {
                        bool haHabidoBaja = false;
                        // Detects only the change from active to deregistered. Stored false with
                        // this true sets haHabidoBaja; stored true with this false just stores
                        // false without further action.
                        if (registro.First().BAJA != BAJA)
                        {
                            if (BAJA == true)
                            {
                                haHabidoBaja = true;
                            }
                        }

                        // Empty strings become null for the four account fields, so a cleared
                        // field is stored as NULL. The insert branch copies these fields
                        // unchanged.
                        string cuentaOffice = null;
                        string loginCuenta = null;
                        string passCuenta = null;
                        string passCuenta2 = null;

                        if (CUENTA_OFFICE != "")
                        {
                            cuentaOffice = CUENTA_OFFICE;
                        }
                        if (LOGIN_CUENTA != "")
                        {
                            loginCuenta = LOGIN_CUENTA;
                        }
                        if (PASS_CUENTA != "")
                        {
                            passCuenta = PASS_CUENTA;
                        }
                        if (PASS_CUENTA2 != "")
                        {
                            passCuenta2 = PASS_CUENTA2;
                        }
                        // Each First() sends the query again, but the context returns the same
                        // tracked object for the same key, so every assignment lands on one
                        // entity.
                        registro.First().CUENTA_OFFICE = cuentaOffice;
                        registro.First().PASS_CUENTA2 = passCuenta2;
                        registro.First().LOGIN_CUENTA = loginCuenta;
                        registro.First().PASS_CUENTA = passCuenta;
                        registro.First().ID_SALA = this.ID_SALA;
                        // ID_EDIFICIO can be changed here because this method never reads the
                        // tracked row's EDIFICIO; once that reference is loaded, the setter
                        // throws.
                        registro.First().ID_EDIFICIO = this.ID_EDIFICIO;
                        registro.First().DESC_SALA = this.DESC_SALA;
                        registro.First().EMAIL_RESPONSABLE = this.EMAIL_RESPONSABLE;
                        registro.First().BAJA = this.BAJA;
                        registro.First().CAPACIDAD = this.CAPACIDAD;
                        registro.First().REPETICION_DIAS = this.REPETICION_DIAS;
                        registro.First().REPETICION_VECES = this.REPETICION_VECES;
                        registro.First().RESERVABLE = this.RESERVABLE;
                        registro.First().RESERVABLE_FIN_DE_SEMANA = this.RESERVABLE_FIN_DE_SEMANA;
                        registro.First().AUDIOVISUAL = this.AUDIOVISUAL;
                        registro.First().VIDEOCONFERENCIA = this.VIDEOCONFERENCIA;
                        registro.First().UBICACION = this.UBICACION;
                        registro.First().TIPO_SALA = this.TIPO_SALA;
                        registro.First().IMAGEN = this.IMAGEN;
                        registro.First().OBSERVACIONES = this.OBSERVACIONES;
                        registro.First().IMAGEN = this.IMAGEN;

                        // Resource types are replaced wholesale. All stored rows for the room are
                        // queued for deletion, then new rows are queued from this instance's set,
                        // and both go out in the same SubmitChanges. An empty set leaves the room
                        // with no resource types.
                        IQueryable<SALA_TIPO_RECURSO> salasTipoRecurso = db.SALA_TIPO_RECURSO.Where(registros => registros.ID_SALA == this.ID_SALA);
                        db.SALA_TIPO_RECURSO.DeleteAllOnSubmit(salasTipoRecurso);

                        if (this.SALA_TIPO_RECURSO != null)
                        {                            
                            for (int cont = 0; cont <= this.SALA_TIPO_RECURSO.Count - 1; cont++)
                            { 
                                    // Fresh entities are built because the items in this
                                    // instance's set are not tracked by db. Each one copies its
                                    // own ID_SALA, so the items must already carry the room's key.
                                    var registrotr = new SALA_TIPO_RECURSO();
                                registrotr.ID_SALA = this.SALA_TIPO_RECURSO[cont].ID_SALA;
                                    registrotr.ID_TIPO_RECURSO = this.SALA_TIPO_RECURSO[cont].ID_TIPO_RECURSO;
                                    registrotr.EMAIL_RESPONSABLE = this.SALA_TIPO_RECURSO[cont].EMAIL_RESPONSABLE;
                                    db.SALA_TIPO_RECURSO.InsertOnSubmit(registrotr);
                            }
                        }
                        
                        if (haHabidoBaja == true)
                        {
                            // Passes the same scope and context with hacerCommit true. Baja then
                            // submits everything queued so far, completes and disposes the scope,
                            // and sends the cancellation mails before control returns here.
                            Baja(oTx, db, true);
                        }

                        // Captures the SQL generated by the coming submit for the operation log.
                        // Because it is attached here, it holds only the statements of this
                        // submit.
                        System.IO.StringWriter sw = new System.IO.StringWriter();
                        db.Log = sw;

                        // Sends the row update and the resource-type changes; when Baja has run,
                        // its own submit has already sent them.
                        db.SubmitChanges();
                    }
                    else
                    {
                        // A new SALA is filled instead of inserting this instance, so the caller's
                        // object is never attached to the context.
                        var registroSala = new SALA();

                        // ID_SALA is generated by the database, so the value copied here is not
                        // the one that gets stored.
                        registroSala.ID_SALA = ID_SALA;
                        registroSala.ID_EDIFICIO = this.ID_EDIFICIO;
                        registroSala.DESC_SALA = this.DESC_SALA;
                        registroSala.EMAIL_RESPONSABLE = this.EMAIL_RESPONSABLE;
                        registroSala.BAJA = this.BAJA;
                        registroSala.CAPACIDAD = this.CAPACIDAD;
                        registroSala.REPETICION_DIAS = this.REPETICION_DIAS;
                        registroSala.REPETICION_VECES = this.REPETICION_VECES;
                        registroSala.RESERVABLE = this.RESERVABLE;
                        registroSala.RESERVABLE_FIN_DE_SEMANA = this.RESERVABLE_FIN_DE_SEMANA;
                        registroSala.AUDIOVISUAL = this.AUDIOVISUAL;
                        registroSala.VIDEOCONFERENCIA = this.VIDEOCONFERENCIA;
                        registroSala.UBICACION = this.UBICACION;
                        registroSala.TIPO_SALA = this.TIPO_SALA;
                        registroSala.IMAGEN = this.IMAGEN;
                        registroSala.OBSERVACIONES = this.OBSERVACIONES;
                        registroSala.IMAGEN = this.IMAGEN;
                        registroSala.CUENTA_OFFICE = this.CUENTA_OFFICE;
                        registroSala.PASS_CUENTA = this.PASS_CUENTA;
                        registroSala.PASS_CUENTA2 = this.PASS_CUENTA2;
                        registroSala.LOGIN_CUENTA = this.LOGIN_CUENTA;

                        // Assign runs attach_SALA_TIPO_RECURSO on registroSala for each item,
                        // pointing the item at the new room. The resource types are therefore
                        // inserted along with the room and receive its generated key.
                        registroSala.SALA_TIPO_RECURSO = this.SALA_TIPO_RECURSO;

                        db.SALA.InsertOnSubmit(registroSala);

                        System.IO.StringWriter sw = new System.IO.StringWriter();
                        db.Log = sw;

                        db.SubmitChanges();

                        // AutoSync.OnInsert has put the generated key into registroSala, and
                        // copying it lets the caller see the new id. For example, if the database
                        // assigns 42, this.ID_SALA becomes 42.
                        this.ID_SALA = registroSala.ID_SALA;
                    }

                    // Completing commits the work, and oTx is set to null so finally does not
                    // dispose it again. ObjectDisposedException and InvalidOperationException are
                    // ignored because Baja may already have completed and disposed this same
                    // scope: its own oTx = null clears only its parameter.
                    try
                    {
                        oTx.Complete();
                        oTx.Dispose();
                        oTx = null;
                    }
                    catch (Exception ex)
                    {
                        if (!(ex.GetType().FullName == "System.ObjectDisposedException" || ex.GetType().FullName == "System.InvalidOperationException"))
                        {
                            throw ex;
                        }
                    }

                    // Written after the commit from the captured SQL, with the user taken from the
                    // USUARIO stored under the session key "USUARIO_SESION". Outside a web
                    // request, or without that session entry, this line throws, and the caller
                    // gets a wrapped error even though the data is already saved.
                    new LogEntry(LogType.LogOperacion, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, db.Log.ToString());
            }
        }
            catch (System.Data.SqlClient.SqlException sqlex)
            {
                // SQL Server raises error 547 on a constraint conflict, and it is mapped to
                // Err_547_Grabar. The duplicate-key numbers 2627 and 2601 get their own messages,
                // and any other number is wrapped together with its text.
                if (sqlex.Number == 547)
                {
                    throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_547_Grabar);
                }
                else if (sqlex.Number == 2627)//duplicado nombre
                {
                    throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_2627);
                }
                else if (sqlex.Number == 2601)//duplicado mails
                {
                    throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_2601_Mail);
                }
                else
                {
                    throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + sqlex.Message, sqlex);
                }
            }
            catch (BusinessException bex)
            {
                // Validation errors pass through unchanged, so their HTML list reaches the caller
                // as is.
                throw bex;
            }
            catch (Exception ex)
            {
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
                // oTx is still set here only when the scope was not completed, and disposing it
                // then rolls the work back.
                if (oTx != null)
                    oTx.Dispose();
            }
        }

        /// <summary>
        /// Follows the same flow as Guardar, with these differences: the scope is created inside
        /// its own try, the four account fields are neither updated nor inserted, only
        /// ObjectDisposedException is ignored after completion, and no operation log entry is
        /// written.
        /// </summary>
        public void GuardarNOFUNCIONA()
        {
            TransactionScope oTx = null;

            try
            {
                try
                {
                    // A failure to create the scope is wrapped here, and then wrapped again by the
                    // outer generic catch.
                    oTx = new TransactionScope();
                }
                catch (Exception ex)
                {
                    throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
                }

                if (Validar())
                {
                    DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                    IQueryable<SALA> registro = db.SALA.Where(registros => registros.ID_SALA == ID_SALA);
                    if (registro.Count() > 0)
                    {
                        bool haHabidoBaja = false;
                        // Same active-to-deregistered test as in Guardar.
                        if (registro.First().BAJA != BAJA)
                        {
                            if (BAJA == true)
                            {
                                haHabidoBaja = true;
                            }
        }

                        registro.First().ID_SALA = this.ID_SALA;
                        registro.First().ID_EDIFICIO = this.ID_EDIFICIO;
                        registro.First().DESC_SALA = this.DESC_SALA;
                        registro.First().EMAIL_RESPONSABLE = this.EMAIL_RESPONSABLE;
                        registro.First().BAJA = this.BAJA;
                        registro.First().CAPACIDAD = this.CAPACIDAD;
                        registro.First().REPETICION_DIAS = this.REPETICION_DIAS;
                        registro.First().REPETICION_VECES = this.REPETICION_VECES;
                        registro.First().RESERVABLE = this.RESERVABLE;
                        registro.First().RESERVABLE_FIN_DE_SEMANA = this.RESERVABLE_FIN_DE_SEMANA;
                        registro.First().AUDIOVISUAL = this.AUDIOVISUAL;
                        registro.First().VIDEOCONFERENCIA = this.VIDEOCONFERENCIA;
                        registro.First().UBICACION = this.UBICACION;
                        registro.First().TIPO_SALA = this.TIPO_SALA;
                        registro.First().IMAGEN = this.IMAGEN;
                        registro.First().OBSERVACIONES = this.OBSERVACIONES;
                        registro.First().IMAGEN = this.IMAGEN;

                        IQueryable<SALA_TIPO_RECURSO> salasTipoRecurso = db.SALA_TIPO_RECURSO.Where(registros => registros.ID_SALA == this.ID_SALA);
                        db.SALA_TIPO_RECURSO.DeleteAllOnSubmit(salasTipoRecurso);

                        if (this.SALA_TIPO_RECURSO != null)
                        {
                            for (int cont = 0; cont <= this.SALA_TIPO_RECURSO.Count - 1; cont++)
                            {
                                var registrotr = new SALA_TIPO_RECURSO();

                                registrotr.ID_SALA = this.SALA_TIPO_RECURSO[cont].ID_SALA;
                                registrotr.ID_TIPO_RECURSO = this.SALA_TIPO_RECURSO[cont].ID_TIPO_RECURSO;
                                registrotr.EMAIL_RESPONSABLE = this.SALA_TIPO_RECURSO[cont].EMAIL_RESPONSABLE;
                                db.SALA_TIPO_RECURSO.InsertOnSubmit(registrotr);
                            }
                        }

                        if (haHabidoBaja == true)
                        {
                            // As in Guardar, Baja completes and disposes oTx before the later
                            // Complete call is reached.
                            Baja(oTx, db, true);
                        }

                        System.IO.StringWriter sw = new System.IO.StringWriter();
                        db.Log = sw;

                        db.SubmitChanges();
                    }
                    else
                    {
                        var registroSala = new SALA();

                        registroSala.ID_SALA = ID_SALA;
                        registroSala.ID_EDIFICIO = this.ID_EDIFICIO;
                        registroSala.DESC_SALA = this.DESC_SALA;
                        registroSala.EMAIL_RESPONSABLE = this.EMAIL_RESPONSABLE;
                        registroSala.BAJA = this.BAJA;
                        registroSala.CAPACIDAD = this.CAPACIDAD;
                        registroSala.REPETICION_DIAS = this.REPETICION_DIAS;
                        registroSala.REPETICION_VECES = this.REPETICION_VECES;
                        registroSala.RESERVABLE = this.RESERVABLE;
                        registroSala.RESERVABLE_FIN_DE_SEMANA = this.RESERVABLE_FIN_DE_SEMANA;
                        registroSala.AUDIOVISUAL = this.AUDIOVISUAL;
                        registroSala.VIDEOCONFERENCIA = this.VIDEOCONFERENCIA;
                        registroSala.UBICACION = this.UBICACION;
                        registroSala.TIPO_SALA = this.TIPO_SALA;
                        registroSala.IMAGEN = this.IMAGEN;
                        registroSala.OBSERVACIONES = this.OBSERVACIONES;
                        registroSala.IMAGEN = this.IMAGEN;

                        // Assigning the collection carries the resource types into the insert, as
                        // in Guardar.
                        registroSala.SALA_TIPO_RECURSO = this.SALA_TIPO_RECURSO;

                        db.SALA.InsertOnSubmit(registroSala);

                        System.IO.StringWriter sw = new System.IO.StringWriter();
                        db.Log = sw;

                        db.SubmitChanges();

                        this.ID_SALA = registroSala.ID_SALA;
                    }

                    try
                    {
                        oTx.Complete();
                        oTx.Dispose();
                        oTx = null;
                    }
                    catch (Exception ex)
                    {
                        // Only ObjectDisposedException is ignored here; any other exception from
                        // Complete or Dispose is rethrown.
                        if (!(ex.GetType().FullName == "System.ObjectDisposedException"))
                        {
                            throw ex;
                        }
                    }

                }
            }
            catch (System.Data.SqlClient.SqlException sqlex)
            {
                if (sqlex.Number == 547)
                {
                    throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_547_Grabar);
                }
                else if (sqlex.Number == 2627)//duplicado nombre
                {
                    throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_2627);
                }
                else if (sqlex.Number == 2601)//duplicado mails
                {
                    throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_2601_Mail);
                }
                else
                {
                    throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + sqlex.Message, sqlex);
                }
            }
            catch (BusinessException bex)
            {
                throw bex;
            }
            catch (Exception ex)
            {
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
                if (oTx != null)
                    oTx.Dispose();
            }
        }

        /// <summary>
        /// Borra la sala y sus preferencias y tipos de recurso asociados; si está referenciada, la da de baja
        /// </summary>
        public void Borrar()
        {
            // The scope and the context are created before the try, so failures while creating
            // them are not wrapped. The finally disposes both.
            TransactionScope oTx = new TransactionScope();

            DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
            // Queues deletion of the preferences, the resource types and the room, then submits
            // once. If other rows still reference the room, the submit fails with 547 and the room
            // is deregistered through Baja instead. When no room matches, nothing is submitted and
            // the scope ends without being completed.
            try
            {
                //comprobaqmos primero que todos los preferencias que utilizan actualmente dicha SALA sean borrados
                IQueryable<PREFERENCIAS> regPreferencias = db.PREFERENCIAS.Where(reg => reg.ID_SALA == this.ID_SALA);
                // Counts first, so nothing is queued when no rows exist.
                if (regPreferencias.Count() > 0)
                {
                    db.PREFERENCIAS.DeleteAllOnSubmit(regPreferencias);
                }

                //comprobaqmos primero que todos los sala_tipo_recurso que utilizan actualmente dicha SALA sean borrados
                IQueryable<SALA_TIPO_RECURSO> regSalaTipoRec = db.SALA_TIPO_RECURSO.Where(registros => registros.ID_SALA == this.ID_SALA);
                if (regSalaTipoRec.Count() > 0) { db.SALA_TIPO_RECURSO.DeleteAllOnSubmit(regSalaTipoRec); }


                //Eliminamos la SALA
                SALA registro = db.SALA.Where(registros => registros.ID_SALA == this.ID_SALA).FirstOrDefault();
                if (registro != null)
                {
                    System.IO.StringWriter sw = new System.IO.StringWriter();
                    db.Log = sw;

                    db.SALA.DeleteOnSubmit(registro);                  

                    db.SubmitChanges();
                    // Commits the deletion; setting oTx to null keeps finally from disposing it
                    // again.
                    oTx.Complete();
                    oTx.Dispose();
                    oTx = null;

                    // Writes the same operation log entry as Guardar, and likewise needs a web
                    // request with "USUARIO_SESION" in the session.
                    new LogEntry(LogType.LogOperacion, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, db.Log.ToString());
            }
            }
            catch (System.Data.SqlClient.SqlException sqlex)
            {
                // A 547 means other rows still point at the room. The failed context keeps its
                // queued deletes and the scope's transaction is aborted, so both are replaced
                // before Baja marks the room as deregistered and commits in their place.
                if (sqlex.Number == 547)
                {
                    db.Dispose();
                    oTx.Dispose();

                    oTx = new TransactionScope();
                    db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                    Baja(oTx, db, true);
                }
                else if (sqlex.Number == 2627)//duplicado nombre
                {
                    throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_2627);
                }
                else
                {
                    throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + sqlex.Message, sqlex);
                }
            }
            catch (BusinessException bex)
            {
                throw bex;
            }
            catch (Exception ex)
            {
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
                if (oTx != null)
                    oTx.Dispose();

                // The context is disposed on every path, including after the Baja fallback.
                if (db != null)
                    db.Dispose();
            }
        }

        /// <summary>
        /// Sends cancellation mails for every repetition of this room dated today or later, using
        /// the caller's context for the queries.
        /// </summary>
        public void MandarCorreoBajaSala(DataLinqDataContext db)
        {
            try
{
                SALA registro = db.SALA.Where(registros => registros.ID_SALA == this.ID_SALA).FirstOrDefault();

                // Nothing is sent for an instance without a positive key.
                if (this.ID_SALA > 0)
                {
                    // DateTime.Now.Date drops the time of day, so repetitions earlier today are
                    // included as well. ESTADO is not checked, and the list is materialised before
                    // any mail goes out.
                    List<RESERVA_REPETICION> reservasFuturasAfectadasPorBajaSala = db.RESERVA_REPETICION.Where(regReservas => regReservas.ID_SALA == this.ID_SALA && regReservas.FECHA >= DateTime.Now.Date).ToList();
                    foreach (RESERVA_REPETICION regReserva in reservasFuturasAfectadasPorBajaSala)
    {
                        // The class name is fully qualified because, inside SALA, the bare name
                        // RESERVA binds to the RESERVA property rather than to the class. Each
                        // repetition's parent RESERVA is mapped with MapeadorReserva and passed
                        // along with the repetition id.
                        RALVAVEX.GRSalas.BC.RESERVA.envioCorreosCancelacionesReservaRepeticionConDato(new MapeadorReserva().Mapear(regReserva.RESERVA), regReserva.ID_REPETICION);
                    }
                }
            }
            catch (Avalora.ExceptionManagement.BusinessException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Función que da de baja una sala
        /// </summary>
        /// <param name="oTx"></param>
        /// <param name="db"></param>
        public void Baja(TransactionScope oTx, DataLinqDataContext db, bool hacerCommit)
        {
            // Marks the room as deregistered in the caller's context and queues deletion of its
            // preferences. With hacerCommit true it also submits, completes and disposes the
            // caller's scope, and writes the log entry; with false, the caller must submit. In
            // both cases MandarCorreoBajaSala then sends the cancellations, so with hacerCommit
            // false the mails go out before the caller's submit. A key with no row does nothing
            // and sends nothing.
            try
            {
                IQueryable<SALA> registro = db.SALA.Where(registros => registros.ID_SALA == this.ID_SALA);

                if (registro.Count() > 0)
                {
                    if (hacerCommit == true)
                    {
                        System.IO.StringWriter sw = new System.IO.StringWriter();
                        db.Log = sw;
                    }

                    // Sets BAJA on the tracked row. When called from Guardar, the row already
                    // holds true, so this is no change.
                    registro.First().BAJA = true;

                    IQueryable<PREFERENCIAS> regPreferencias = db.PREFERENCIAS.Where(reg => reg.ID_SALA == this.ID_SALA);
                    if (regPreferencias.Count() > 0)
                    {
                        db.PREFERENCIAS.DeleteAllOnSubmit(regPreferencias);
                    }

                    if (hacerCommit == true)
                    {
                        db.SubmitChanges();
                        oTx.Complete();
                        oTx.Dispose();
                        // Clears only the parameter. The caller's variable still refers to the
                        // disposed scope, which Guardar's catch around Complete tolerates.
                        oTx = null;

                        new LogEntry(LogType.LogOperacion, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, db.Log.ToString());
                    }

                    // Runs after the commit when hacerCommit is true, so a mail failure surfaces
                    // as an exception even though the deregistration is already saved.
                    MandarCorreoBajaSala(db); // mail a todos los solicitantes cuando se da de baja una sala.

            }
        }
            catch (Avalora.ExceptionManagement.BusinessException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }

        }

        /// <summary>
        /// Returns every room, deregistered or not, ordered by name and loaded as entities before
        /// the method returns.
        /// </summary>
        public static List<SALA> Lista()
        {
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());


                var q = from registros in db.SALA
                        orderby registros.DESC_SALA
                        select registros;

                return q.ToList();
            }
            catch (System.Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Función que devuelve una lista de salas
        /// </summary>
        /// <returns></returns>
        public static IQueryable Listar()
        {
            // Returns an unexecuted query of anonymous Codigo, Descripcion and Baja items ordered
            // by name. It runs when the caller enumerates it, so database errors appear there and
            // not in this catch.
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                var q = from registros in db.SALA
                        orderby registros.DESC_SALA
                        select new { Codigo = registros.ID_SALA, Descripcion = registros.DESC_SALA, Baja = registros.BAJA };

                return q;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// An empty filtroDescripcion disables the name filter; otherwise Contains becomes a SQL
        /// LIKE on the name. Only rooms whose BAJA equals filtroBaja are returned, and, as with
        /// Listar, the query runs only when it is enumerated.
        /// </summary>
        public static IQueryable Listar(string filtroDescripcion, bool filtroBaja)
        {
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                var q = from registros in db.SALA
                        where (filtroDescripcion == string.Empty || registros.DESC_SALA.Contains(filtroDescripcion)) &&
                               (filtroBaja == null || registros.BAJA == filtroBaja)
                        orderby registros.DESC_SALA
                        select new { Codigo = registros.ID_SALA, Descripcion = registros.DESC_SALA, Baja = registros.BAJA };
                return q;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }
        /// <summary>
        /// Listar los emails de las Salas
        /// </summary>
        /// <returns></returns>
        public static List<string> ListarEmailSalas365()
        {
            // Returns the mailbox addresses of active rooms that have a non-empty one, in the
            // order the database returns them.
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                var q = (from registros in db.SALA
                         where registros.CUENTA_OFFICE != null && registros.CUENTA_OFFICE != "" && registros.BAJA == false
                         select registros.CUENTA_OFFICE).ToList();

                List<string> retorno = new List<string>();

                foreach (string valor in q)
                {
                    retorno.Add(valor);
                }

                return retorno;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Listar los emails de las Salas
        /// </summary>
        /// <returns></returns>
        public static List<string> ListarSalas365()
        {
            try
            {
                // Rooms are picked by a non-empty LOGIN_CUENTA, but what gets returned is their
                // mailbox cut at the first '@'. Example: a mailbox "prefix@rest" yields "prefix";
                // a null mailbox, or one without '@', is left out.
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                var q = (from registros in db.SALA
                         where registros.LOGIN_CUENTA != null && registros.LOGIN_CUENTA != "" && registros.BAJA == false
                         select registros.CUENTA_OFFICE).ToList();

                List<string> retorno = new List<string>();

                foreach (string valor in q)
                {
                    if (valor != null)
                    {
                        int pos = valor.IndexOf('@');
                        if (pos > -1)
                        {
                            retorno.Add(valor.Substring(0, pos));
                        }
                    }
                }

                return retorno;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Listar los emails de las Salas
        /// </summary>
        /// <returns></returns>
        public static List<string> ListarSalas365DESC()
        {
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // Uses the same room selection as ListarSalas365 but returns the room names
                // upper-cased with current-culture rules; null names are skipped.
                var q = (from registros in db.SALA
                         where registros.LOGIN_CUENTA != null && registros.LOGIN_CUENTA != "" && registros.BAJA == false
                         select registros.DESC_SALA).ToList();

                List<string> retorno = new List<string>();

                foreach (string valor in q)
                {
                    if (valor != null)
                    {
                        retorno.Add(valor.ToUpper());
                    }
                }

                return retorno;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }
        /// <summary>
        /// Función que devuelve una lista de Salas en función de determinados campos.
        /// </summary>
        /// <param name="filtroDescripcion">String que representa el filtro de búsqueda de la descripción de las SALA</param>
        /// <param name="filtroBaja">boolean que representa el filtro de búsqueda del estado de SALA.</param>
        /// <returns></returns>
        public static List<string> ListarSalas(string filtroDescripcion, bool filtroBaja)
        {
            // Returns the mailboxes of rooms that match the name filter and have BAJA equal to
            // filtroBaja. A room without a mailbox contributes a null entry, and no ordering is
            // applied.
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                var q = (from registros in db.SALA
                         where (filtroDescripcion == string.Empty || registros.DESC_SALA.Contains(filtroDescripcion)) &&
                                (filtroBaja == null || registros.BAJA == filtroBaja)
                         select registros.CUENTA_OFFICE).ToList();

                return q;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }


        /// <summary>
        /// Funció que lista todas las salas en las que el usuario es responsable de la sala.
        /// </summary>
        /// <param name="filtroEmail">string que representa el email del usuario</param>
        /// <returns>List<SALA></returns>
        public static List<SALA> ListarSalaUsuarioResponsable(string filtroEmail)
        {
            try
            {
                // Returns active, reservable rooms whose responsible address equals filtroEmail;
                // whether the match ignores case depends on the database collation.
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                var q = (from registros in db.SALA
                         where (registros.EMAIL_RESPONSABLE == filtroEmail) && 
                               (registros.BAJA == false) && 
                               (registros.RESERVABLE == true)
                         select registros).ToList();

                return q;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Listar las Salas en funcion del Edificio que se indique.
        /// </summary>
        /// <param name="filtroIdEdificio"></param>
        /// <returns></returns>
        public static List<SALA> ListarSalasEdificio(int filtroIdEdificio, bool? filtroVideoconferencia, bool? filtroAudiovisual)
        {
            try
            {
                // A null videoconference or audiovisual filter accepts both values. Only active,
                // reservable rooms of the given building are returned.
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                var q = (from registros in db.SALA
                         where (registros.ID_EDIFICIO == filtroIdEdificio) &&
                               (registros.BAJA == false) &&
                               (registros.RESERVABLE == true) &&
                               (filtroVideoconferencia == null || registros.VIDEOCONFERENCIA == filtroVideoconferencia) &&
                               (filtroAudiovisual == null || registros.AUDIOVISUAL == filtroAudiovisual)
                         select registros).ToList();

                return q;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Componemos el cuerpo del Mensaje de los CORREOS
        /// </summary>
        /// <param name="datos"></param>
        /// <returns></returns>
        private static string ComponeMail(string datos)
        {
            // Wraps datos in a fixed HTML page followed by the footer text from
            // Resource.MailMensajePie. datos is inserted as is, so it may contain HTML.
            StringBuilder sbMensaje = new StringBuilder();
            sbMensaje.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
            sbMensaje.Append("<head>\n");
            sbMensaje.Append("    <title>Untitled Page</title>\n");
            sbMensaje.Append("</head>\n");
            sbMensaje.Append("<body style=\"background-color:white\">\n");
            sbMensaje.Append("    \n");
            sbMensaje.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
            sbMensaje.Append("        <tr>\n");
            sbMensaje.Append("            <td align=\"center\">\n");
            sbMensaje.Append("            </td>\n");
            sbMensaje.Append("        </tr>\n");
            sbMensaje.Append("        <tr style=\"background-color:white\">\n");
            sbMensaje.Append("            <td style=\"height: 360px\">\n");
            sbMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sbMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            sbMensaje.Append("                                " + datos + "   ");
            sbMensaje.Append("                            </font></font>\n");
            sbMensaje.Append("                </p>\n");
            sbMensaje.Append("                    </blockquote>\n");
            sbMensaje.Append("                    <p align=\"justify\">\n");
            sbMensaje.Append("                        <strong></strong>&nbsp;\n");
            sbMensaje.Append("                    </p>\n");
            sbMensaje.Append("                </blockquote>\n");
            sbMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sbMensaje.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + Resource.MailMensajePie + " \n");
            sbMensaje.Append("                        \n");
            sbMensaje.Append("                         ***</strong>\n");
            sbMensaje.Append("                    </span>\n");
            sbMensaje.Append("                </p>\n");
            sbMensaje.Append("            </td>\n");
            sbMensaje.Append("        </tr>\n");
            sbMensaje.Append("    </table>\n");
            sbMensaje.Append("</body>\n");
            sbMensaje.Append("</html>\n");

            return sbMensaje.ToString();

        }

        /// <summary>
        /// Funció que lista todas las salas tiporecurso en las que el usuario es responsable de la salatiporecurso.
        /// </summary>
        /// <param name="filtroEmail">string que representa el email del usuario</param>
        /// <returns>List<SALA></returns>
        public static List<SALA_TIPO_RECURSO> ListarSalaTipoRecursoUsuarioResponsable(string filtroEmail)
        {
            try
            {
                // The SALA navigation in the filter becomes a join in SQL, so only resource types
                // of active, reservable rooms are returned.
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                var q = (from registros in db.SALA_TIPO_RECURSO
                         where (registros.EMAIL_RESPONSABLE == filtroEmail) &&
                               (registros.SALA.BAJA == false) &&
                               (registros.SALA.RESERVABLE == true)
                         select registros).ToList();

                return q;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Para listar las salas que ocupaciones tienen en base al id de edificio indicado y la fecha.
        /// </summary>
        /// <param name="filtroIdEdificio"></param>
        /// <param name="filtroFecha"></param>
        /// <returns></returns>
        public static IQueryable ListarSalasDisponibles(int filtroIdEdificio, DateTime filtroFecha)
        {
            // Returns an unexecuted query listing each reservable, active room of the building
            // with at most one occupation on filtroFecha. The group join pairs rooms with that
            // day's repetitions, and each field takes FirstOrDefault of the group, so a room with
            // several bookings shows only one of them, chosen without any ordering. Cancelled
            // repetitions are not excluded.
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                var q1 = from sala in db.SALA
                         where sala.RESERVABLE == true && sala.ID_EDIFICIO == filtroIdEdificio && sala.BAJA == false // recuperamos todas las salas reservables del edificio indicado
                         orderby sala.DESC_SALA
                         select new { Codigo = sala.ID_SALA, Descripcion = sala.DESC_SALA, Email_Solicitante = string.Empty, Hora_Ini = "", Min_Ini = "", Hora_Fin = "", Min_Fin = "" };  /* los campo en "" son para poder hacer el join posterior con las reservas. */

                // FECHA must equal filtroFecha exactly, so filtroFecha should carry no time part.
                // The Hours and Minutes of each TimeSpan become text: 09:05 gives "9" and "5".
                var q2 = from repe in db.RESERVA_REPETICION
                         where repe.FECHA == filtroFecha //  Recuperamos todas las reservas que hay ese día.
                         select new { Codigo = repe.ID_SALA, Descripcion = string.Empty, Email_Solicitante = repe.RESERVA.EMAIL_SOLICITANTE, Hora_Ini = repe.HORA_INI.Hours.ToString(), Min_Ini = repe.HORA_INI.Minutes.ToString(), Hora_Fin = repe.HORA_FIN.Hours.ToString(), Min_Fin = repe.HORA_FIN.Minutes.ToString() };


                var resultado = from sala in q1
                                join reservaRepetida in q2 on sala.Codigo equals reservaRepetida.Codigo into join1
                                select new
                                {
                                    // The query is translated to SQL, so a room without
                                    // reservations gets null in these fields instead of failing.
                                    Codigo = sala.Codigo,
                                    Descripcion = sala.Descripcion,
                                    Solicitante = join1.FirstOrDefault().Email_Solicitante,
                                    Hora_Ini = join1.FirstOrDefault().Hora_Ini,
                                    Min_Ini = join1.FirstOrDefault().Min_Ini,
                                    Hora_Fin = join1.FirstOrDefault().Hora_Fin,
                                    Min_Fin = join1.FirstOrDefault().Min_Fin
                                };

                return resultado;
            }
            catch (Exception ex)
            { 
                // Only the message is kept; the original exception and its stack trace are not
                // attached.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Para listar las salas del edificio indicado con sus ocupaciones en la fecha indicada.
        /// </summary>
        /// <param name="configuracionGraphDTO"></param>
        /// <param name="filtroIdEdificio"></param>
        /// <param name="filtroFecha"></param>
        /// <param name="exceptoIdReserva"></param>
        /// <param name="exceptoIdRepeticion"></param>
        /// <param name="filtroVideoconferencia"></param>
        /// <param name="filtroAudiovisual"></param>
        /// <returns></returns>
        public static List<RETURN_SALAS_RESERVA> ListarSalasDisponibles(RALVAVEX.DTO.ConfiguracionGraphDTO configuracionGraphDTO, int filtroIdEdificio, DateTime filtroFecha, int exceptoIdReserva, int exceptoIdRepeticion, bool? filtroVideoconferencia, bool? filtroAudiovisual)
        {
            // Builds one RETURN_SALAS_RESERVA, with that day's occupied slots, for each
            // reservable, active room of the building that matches the optional filters. An
            // exceptoIdRepeticion of zero or less means a new booking: rooms with a mailbox are
            // read from the Graph calendar, and the others from RESERVA_REPETICION. A positive
            // value means an edit, and then every room uses RESERVA_REPETICION without the edited
            // row. Every room is returned, free or not, and Horas stays null when nothing is
            // found.
            try
            {
                // actual only carries the two ids to exclude and is never saved.
                RESERVA_REPETICION actual = new RESERVA_REPETICION();
                actual.ID_RESERVA = exceptoIdReserva;
                actual.ID_REPETICION = exceptoIdRepeticion;


                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // One client serves every room in this call.
                ClienteGraph graph = new ClienteGraph(configuracionGraphDTO);

                var q1 = from sala in db.SALA
                         where sala.RESERVABLE == true &&
                               sala.ID_EDIFICIO == filtroIdEdificio &&
                               sala.BAJA == false &&
                               (filtroVideoconferencia == null || sala.VIDEOCONFERENCIA == filtroVideoconferencia) &&
                               (filtroAudiovisual == null || sala.AUDIOVISUAL == filtroAudiovisual)
                         orderby sala.DESC_SALA
                         select new
                         {
                             CuentaOffice = sala.CUENTA_OFFICE,
                             LoginCuenta = sala.LOGIN_CUENTA,
                             PassCuenta = sala.PASS_CUENTA,
                             Codigo = sala.ID_SALA,
                             Descripcion = sala.DESC_SALA,
                             Email_Solicitante = string.Empty,
                             Hora_Ini = "",
                             Min_Ini = "",
                             Hora_Fin = "",
                             Min_Fin = "",
                             Capacidad = sala.CAPACIDAD,
                         };  /* los campo en "" son para poder hacer el join posterior con las reservas. */

                // In the new-booking branch, q2 drops any row that shares either the reservation
                // id or the repetition id being skipped. It also drops cancelled rows, those whose
                // ESTADO lower-cased is "c".
                if (actual.ID_REPETICION <= 0)
                {
                    // si se trata de una nueva reserva
                    var q2 = from repe in db.RESERVA_REPETICION
                             where repe.FECHA == filtroFecha && repe.ID_RESERVA != exceptoIdReserva && repe.ID_REPETICION != exceptoIdRepeticion && repe.ESTADO.ToString().ToLower() != "c" //  Recuperamos todas las repeticiones de reservas que hay ese día (que no están canceladas)
                             select new
                             {
                                 Codigo = repe.ID_SALA,
                                 Descripcion = repe.SALA.DESC_SALA,
                                 Email_Solicitante = repe.RESERVA.EMAIL_SOLICITANTE,
                                 Hora_Ini = repe.HORA_INI.Hours.ToString(),
                                 Min_Ini = repe.HORA_INI.Minutes.ToString(),
                                 Hora_Fin = repe.HORA_FIN.Hours.ToString(),
                                 Min_Fin = repe.HORA_FIN.Minutes.ToString()
                             };

                    List<RETURN_SALAS_RESERVA> lstRetorno = new List<RETURN_SALAS_RESERVA>();

                    // Enumerating q1 runs the room query once. The work below may then call the
                    // calendar service or the database again for each room.
                    foreach (var regSalas in q1)
                    {
                        RETURN_SALAS_RESERVA reg = new RETURN_SALAS_RESERVA();
                        reg.Capacidad = regSalas.Capacidad;

                        reg.Codigo = regSalas.Codigo.ToString();
                        reg.Descripcion = regSalas.Descripcion;

                        // A room with a non-empty mailbox is read from the calendar service, and
                        // the blocking call returns its events for filtroFecha.
                        if (regSalas.CuentaOffice != null && regSalas.CuentaOffice != "")
                        {
                            //Si tiene CUENTA OFFICE es que tiene O365, hacemos la consulta de reservas por Office
                            List<RALVAVEX.GraphService.dto.ReservasDTO> regReservaSalas = graph.ReservasCalendario(filtroFecha, regSalas.CuentaOffice).GetAwaiter().GetResult();
                            //Si recuperamos 1 o más reservas, es que esta ocupada. Si no, esta libre (para la fecha seleccionada)
                            if (regReservaSalas.Count > 0)
                            {
                                for (int iRs = 0; iRs < regReservaSalas.Count; iRs++)
                                {
                                    // Horas is created with the first event, so a room with no
                                    // events keeps Horas null.
                                    if (iRs == 0)
                                    {
                                        reg.Horas = new List<RETURN_SALAS_RESERVA.HORAS_SALAS_RESERVA>();
                                    }
                                    //Aqui podemos recoger los diferentes resultados del metodo reservasCalendario
                                    var reservaOffice = regReservaSalas[iRs];
                                    RETURN_SALAS_RESERVA.HORAS_SALAS_RESERVA horasRS = new RETURN_SALAS_RESERVA.HORAS_SALAS_RESERVA();

                                    // Event times arrive as text and are parsed with the current
                                    // culture. Hora_Ini and Hora_Fin keep "HH:mm" and the minute
                                    // fields keep "mm"; for example, a start of 09:05 gives
                                    // "09:05" and "05".
                                    DateTime fechaFin = DateTime.Parse(reservaOffice.Hora_Fin);
                                    DateTime fechaIni = DateTime.Parse(reservaOffice.Hora_Ini);

                                    horasRS.Hora_Fin = fechaFin.ToString("HH:mm");
                                    horasRS.Hora_Ini = fechaIni.ToString("HH:mm");
                                    horasRS.Min_Ini = fechaIni.ToString("mm"); ;
                                    horasRS.Min_Fin = fechaFin.ToString("mm"); ;
                                    horasRS.Solicitante = reservaOffice.Email_Solicitante;
                                    horasRS.CuentaOffice = regSalas.CuentaOffice;
                                    // An event whose IdReserva equals this fixed id is left out of
                                    // Horas.
                                    if (reservaOffice.IdReserva != "AAMkADhkZTlhMjc2LTBlOWItNDAwYi1iN2Y4LTc1NWIxOTAzZmUwMwBGAAAAAAB1orGOGH0sS7VhcmJ7Uja4BwBKHM8qlW3xQLJEB9_tqsmrAAAAAAENAABKHM8qlW3xQLJEB9_tqsmrAAUFbV5qAAA=")
                                    { 
                                        reg.Horas.Add(horasRS);
                                    }
                                }
                            }
                            // The room is added whether or not events were found; on this path the
                            // room-level Solicitante stays unset.
                            lstRetorno.Add(reg);
                        }
                        else // Al no tener CUENTAOFFICE tenemos que verificar con el metodo OFFLINE antiguo
                        {
                            // q3 son las ocupaciones de las salas
                            var q3 = from r in q2
                                     where r.Codigo == regSalas.Codigo
                                     select new
                                     {
                                         Email_Solicitante = r.Email_Solicitante,
                                         Hora_Ini = r.Hora_Ini,
                                         Min_Ini = r.Min_Ini,
                                         Hora_Fin = r.Hora_Fin,
                                         Min_Fin = r.Min_Fin
                                     };
                            // q3 narrows the day's repetitions to this room, and Count and the
                            // foreach each send their own query.
                            if (q3 != null)
                            {
                                if (q3.Count() > 0)
                                {
                                    foreach (var ocupacion in q3)
                                    {
                                        // Overwritten on each pass, so the room keeps the
                                        // requester of the last occupation read.
                                        reg.Solicitante = ocupacion.Email_Solicitante;
                                        if (reg.Horas == null)
                                        {
                                            reg.Horas = new List<RETURN_SALAS_RESERVA.HORAS_SALAS_RESERVA>();
                                        }
                                        RETURN_SALAS_RESERVA.HORAS_SALAS_RESERVA horasRS = new RETURN_SALAS_RESERVA.HORAS_SALAS_RESERVA();
                                        // Database hours and minutes are padded to two digits, so
                                        // "9" and "5" become "09:05".
                                        horasRS.Hora_Fin = int.Parse(ocupacion.Hora_Fin).ToString("00") + ":" + int.Parse(ocupacion.Min_Fin).ToString("00");
                                        horasRS.Hora_Ini = int.Parse(ocupacion.Hora_Ini).ToString("00") + ":" + int.Parse(ocupacion.Min_Ini).ToString("00");
                                        horasRS.Min_Ini = int.Parse(ocupacion.Min_Ini).ToString("00");
                                        horasRS.Min_Fin = int.Parse(ocupacion.Min_Fin).ToString("00");
                                        horasRS.Solicitante = ocupacion.Email_Solicitante;
                                        reg.Horas.Add(horasRS);
                                    }
                                    lstRetorno.Add(reg);
                                }
                                else
                                {
                                    lstRetorno.Add(reg);
                                }
                            }
                            else
                            {
                                lstRetorno.Add(reg);
                            }
                        }
                    }
                    return lstRetorno;
                }
                else
                {
                    // Si se trata de una edición
                    var q2 = from repe in db.RESERVA_REPETICION
                             where repe.FECHA == filtroFecha && repe != actual && repe.ESTADO.ToString().ToLower() != "c" //  Recuperamos todas las repeticiones de reservas que hay ese día
                             select new
                             {
                                 // In the edit branch, LINQ to SQL translates repe != actual into
                                 // a primary-key comparison, so the row excluded is the one whose
                                 // key matches the ids copied into actual. Cancelled rows are
                                 // dropped as in the other branch.
                                 Codigo = repe.ID_SALA,
                                 Descripcion = string.Empty,
                                 Email_Solicitante = repe.RESERVA.EMAIL_SOLICITANTE,
                                 Hora_Ini = repe.HORA_INI.Hours.ToString(),
                                 Min_Ini = repe.HORA_INI.Minutes.ToString(),
                                 Hora_Fin = repe.HORA_FIN.Hours.ToString(),
                                 Min_Fin = repe.HORA_FIN.Minutes.ToString()
                             };

                    List<RETURN_SALAS_RESERVA> lstRetorno = new List<RETURN_SALAS_RESERVA>();

                    foreach (var regSalas in q1)
                    {
                        RETURN_SALAS_RESERVA reg = new RETURN_SALAS_RESERVA();
                        // In this branch the account fields are copied to the room result but
                        // Capacidad is not, which is the reverse of the new-booking branch.
                        reg.CuentaOffice = regSalas.CuentaOffice;
                        reg.LoginCuenta = regSalas.LoginCuenta;
                        reg.PassCuenta = regSalas.PassCuenta;
                        reg.Codigo = regSalas.Codigo.ToString();
                        reg.Descripcion = regSalas.Descripcion;

                        var q3 = from r in q2
                                 where r.Codigo == regSalas.Codigo
                                 select new
                                 {
                                     Email_Solicitante = r.Email_Solicitante,
                                     Hora_Ini = r.Hora_Ini,
                                     Min_Ini = r.Min_Ini,
                                     Hora_Fin = r.Hora_Fin,
                                     Min_Fin = r.Min_Fin
                                 };
                        if (q3 != null)
                        {
                            if (q3.Count() > 0)
                            {
                                foreach (var ocupacion in q3)
                                {
                                    reg.Solicitante = ocupacion.Email_Solicitante;
                                    if (reg.Horas == null)
                                    {
                                        reg.Horas = new List<RETURN_SALAS_RESERVA.HORAS_SALAS_RESERVA>();
                                    }
                                    RETURN_SALAS_RESERVA.HORAS_SALAS_RESERVA horasRS = new RETURN_SALAS_RESERVA.HORAS_SALAS_RESERVA();
                                    horasRS.Hora_Fin = int.Parse(ocupacion.Hora_Fin).ToString("00") + ":" + int.Parse(ocupacion.Min_Fin).ToString("00");
                                    horasRS.Hora_Ini = int.Parse(ocupacion.Hora_Ini).ToString("00") + ":" + int.Parse(ocupacion.Min_Ini).ToString("00");
                                    horasRS.Min_Ini = int.Parse(ocupacion.Min_Ini).ToString("00");
                                    horasRS.Min_Fin = int.Parse(ocupacion.Min_Fin).ToString("00");
                                    horasRS.Solicitante = ocupacion.Email_Solicitante;
                                    reg.Horas.Add(horasRS);
                                }
                                lstRetorno.Add(reg);
                            }
                            else
                            {
                                lstRetorno.Add(reg);
                            }
                        }
                        else
                        {
                            lstRetorno.Add(reg);
                        }
                    }
                    return lstRetorno;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Función que lista los paises que tienen salas.
        /// </summary>
        /// <param name="lstPaises">Listado de países.</param>
        /// <returns>Listado de países con salas.</returns>
        public static List<WsPais> ListarPaisesConSalas(WsPais[] lstPaises)
        {
            // Keeps the countries from lstPaises that have at least one active room, in the input
            // order. The room query returns one country id per active room, duplicates included,
            // and the filtering happens in memory. Example: rooms in countries 1, 1 and 3, with
            // input countries 1, 2 and 3, give 1 and 3.
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // The EDIFICIO navigation becomes a join in SQL.
                List<int> lstIdsPaisesSalas = (from registros in db.SALA
                                               where registros.BAJA == false

                                               select registros.EDIFICIO.ID_PAIS).ToList();

                return lstPaises.Where(n => lstIdsPaisesSalas.Contains(n.ID_PAIS)).ToList();

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }
        #endregion






        /// <summary>
        /// Clase RETURN_SALAS_RESERVA
        /// </summary>
        public class RETURN_SALAS_RESERVA
        {
            /// <summary>
            /// Result item of ListarSalasDisponibles, one per room. Codigo is ID_SALA as text, and
            /// Horas lists the occupied slots, or is null when none were found.
            /// </summary>
            private string _codigo = null;
            /// <summary>
            /// Código de la sala que desea reservar
            /// </summary>
            public string Codigo
            {
                get
                {
                    return _codigo;
                }
                set
                {
                    _codigo = value;
                }
            }

            private string _CuentaOffice = null;
            /// <summary>
            /// Cuenta de Office de la sala que desea reservar
            /// </summary>
            public string CuentaOffice
            {
                get
                {
                    return _CuentaOffice;
                }
                set
                {
                    _CuentaOffice = value;
                }
            }
            private string _LoginCuenta = null;
            /// <summary>
            /// Usuario de Office de la sala que desea reservar
            /// </summary>
            public string LoginCuenta
            {
                get
                {
                    return _LoginCuenta;
                }
                set
                {
                    _LoginCuenta = value;
                }
            }
            private string _PassCuenta = null;
            /// <summary>
            /// Password de la sala que desea reservar
            /// </summary>
            public string PassCuenta
            {
                get
                {
                    return _PassCuenta;
                }
                set
                {
                    _PassCuenta = value;
                }
            }

            /// <summary>
            /// Filled only by the new-booking branch; the edit branch leaves it at 0.
            /// </summary>
            private int _Capacidad = 0;
            /// <summary>
            /// Capacidad de la sala que desea reservar
            /// </summary>
            public int Capacidad
            {
                get
                {
                    return _Capacidad;
                }
                set
                {
                    _Capacidad = value;
                }
            }

            private string _Descripcion = null;
            /// <summary>
            /// Descripción de la sala que desea reservar
            /// </summary>
            public string Descripcion
            {
                get
                {
                    return _Descripcion;
                }
                set
                {
                    _Descripcion = value;
                }
            }

            /// <summary>
            /// Requester of the last occupation read from the database; it is not set from calendar
            /// events.
            /// </summary>
            private string _Solicitante = null;
            /// <summary>
            /// E-mail del solicitante de la sala
            /// </summary>
            public string Solicitante
            {
                get
                {
                    return _Solicitante;
                }
                set
                {
                    _Solicitante = value;
                }
            }

            /// <summary>
            /// One entry per occupied slot, in the order the source returned them.
            /// </summary>
            private List<HORAS_SALAS_RESERVA> _Horas = null;
            /// <summary>
            /// Horas que desea reservar de la sala seleccionada
            /// </summary>
            public List<HORAS_SALAS_RESERVA> Horas
            {
                get
                {
                    return _Horas;
                }
                set
                {
                    _Horas = value;
                }
            }

            /// <summary>
            /// Clase HORAS_SALAS_RESERVA
            /// </summary>
            public class HORAS_SALAS_RESERVA
            {
         

                /// <summary>
                /// One occupied slot. Hora_Ini and Hora_Fin hold "HH:mm" text, and the minute
                /// fields hold two-digit text.
                /// </summary>
                private string _Min_Fin = null;
                /// <summary>
                /// Minuto fin de la reserva de sala de reunión
                /// </summary>
                public string Min_Fin
                {
                    get
                    {
                        return _Min_Fin;
                    }
                    set
                    {
                        _Min_Fin = value;
                    }
                }

                private string _Hora_Fin = null;
                /// <summary>
                /// Hora fin de la reserva de sala de reunión
                /// </summary>
                public string Hora_Fin
                {
                    get
                    {
                        return _Hora_Fin;
                    }
                    set
                    {
                        _Hora_Fin = value;
                    }
                }

                private string _Min_Ini = null;
                /// <summary>
                /// Minuto inicio de la reserva de sala de reunión
                /// </summary>
                public string Min_Ini
                {
                    get
                    {
                        return _Min_Ini;
                    }
                    set
                    {
                        _Min_Ini = value;
                    }
                }

                private string _Hora_Ini = null;
                /// <summary>
                /// Hora inicio de la reserva de sala de reunión
                /// </summary>
                public string Hora_Ini
                {
                    get
                    {
                        return _Hora_Ini;
                    }
                    set
                    {
                        _Hora_Ini = value;
                    }
                }

                private string _Solicitante = null;
                /// <summary>
                /// E-mail del solicitante de la sala
                /// </summary>
                public string Solicitante
                {
                    get
                    {
                        return _Solicitante;
                    }
                    set
                    {
                        _Solicitante = value;
                    }
                }

                /// <summary>
                /// ListarSalasDisponibles does not set this slot-level capacity.
                /// </summary>
                private int _Capacidad = 0;
                /// <summary>
                /// Capacidad de la sala que desea reservar
                /// </summary>
                public int Capacidad
                {
                    get
                    {
                        return _Capacidad;
                    }
                    set
                    {
                        _Capacidad = value;
                    }
                }

                /// <summary>
                /// Set from the room's mailbox only for slots that come from calendar events.
                /// </summary>
                private string _CuentaOffice = null;
                /// <summary>
                /// Cuenta de Office de la sala que desea reservar
                /// </summary>
                public string CuentaOffice
                {
                    get
                    {
                        return _CuentaOffice;
                    }
                    set
                    {
                        _CuentaOffice = value;
                    }
                }
                private string _LoginCuenta = null;
                /// <summary>
                /// Usuario de Office de la sala que desea reservar
                /// </summary>
                public string LoginCuenta
                {
                    get
                    {
                        return _LoginCuenta;
                    }
                    set
                    {
                        _LoginCuenta = value;
                    }
                }
                private string _PassCuenta = null;
                /// <summary>
                /// Password de la sala que desea reservar
                /// </summary>
                public string PassCuenta
                {
                    get
                    {
                        return _PassCuenta;
                    }
                    set
                    {
                        _PassCuenta = value;
                    }
                }
            }
        }
    }
}
