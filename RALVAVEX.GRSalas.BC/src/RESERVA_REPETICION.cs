/*
 * Maps one row of dbo.RESERVA_REPETICION, keyed by ID_RESERVA and ID_REPETICION, for LINQ to SQL
 * and data-contract serialization. The row holds a date, a start and end time, a room key and a
 * one-character state. It also holds foreign-key references to RESERVA and SALA, plus two child
 * collections whose rows share this row's key pair. The collections' attach and detach callbacks
 * set each child's back reference, and the child's setter then copies or clears the key pair.
 * While the object is being serialized, a flag makes unloaded collections read as null so they are
 * left out.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.ComponentModel;
namespace RALVAVEX.GRSalas.BC
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RESERVA_REPETICION")]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	public partial class RESERVA_REPETICION : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance is reused for every PropertyChanging raise, which names no property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID_RESERVA;
		
		private int _ID_REPETICION;
		
		private System.DateTime _FECHA;
		
		private System.TimeSpan _HORA_INI;
		
		private System.TimeSpan _HORA_FIN;
		
		private int _ID_SALA;
		
		private char _ESTADO;
		
		/// <summary>
		/// Rows keyed by this row's ID_RESERVA and ID_REPETICION. The attach and detach methods
		/// below are wired to this set in Initialize.
		/// </summary>
		private EntitySet<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> _RESERVA_REPETICION_CONVOCATORIA_ASISTENTE;
		
		private EntitySet<RESERVA_REPETICION_TIPO_RECURSO> _RESERVA_REPETICION_TIPO_RECURSO;
		
		private EntityRef<SALA> _SALA;
		
		private EntityRef<RESERVA> _RESERVA;
		
		/// <summary>
		/// True only between OnSerializing and OnSerialized. The collection getters check it.
		/// </summary>
		private bool serializing;

		#region Extensibility Method Declarations
		partial void OnCreated();
		partial void OnID_RESERVAChanging(int value);
		partial void OnID_RESERVAChanged();
		partial void OnID_REPETICIONChanging(int value);
		partial void OnID_REPETICIONChanged();
		partial void OnFECHAChanging(System.DateTime value);
		partial void OnFECHAChanged();
		partial void OnHORA_INIChanging(System.TimeSpan value);
		partial void OnHORA_INIChanged();
		partial void OnHORA_FINChanging(System.TimeSpan value);
		partial void OnHORA_FINChanged();
		partial void OnID_SALAChanging(int value);
		partial void OnID_SALAChanged();
		partial void OnESTADOChanging(char value);
		partial void OnESTADOChanged();
		#endregion
		
		public RESERVA_REPETICION()
		{
			this.Initialize();
		}
		
		/// <summary>
		/// First half of the primary key and also the foreign key to RESERVA.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_RESERVA", DbType="Int NOT NULL", IsPrimaryKey=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		public int ID_RESERVA
		{
			get
			{
				return this._ID_RESERVA;
			}
			set
			{
				if ((this._ID_RESERVA != value))
				{
					// Once RESERVA is loaded or assigned, the key may change only through that
					// property, so a direct change throws.
					if (this._RESERVA.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnID_RESERVAChanging(value);
					this.SendPropertyChanging();
					this._ID_RESERVA = value;
					this.SendPropertyChanged("ID_RESERVA");
					this.OnID_RESERVAChanged();
				}
			}
		}
		
		/// <summary>
		/// Second half of the primary key, with no foreign-key guard here. Changing it does not
		/// touch child rows, which copied the value when they were linked.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_REPETICION", DbType="Int NOT NULL", IsPrimaryKey=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		public int ID_REPETICION
		{
			get
			{
				return this._ID_REPETICION;
			}
			set
			{
				if ((this._ID_REPETICION != value))
				{
					this.OnID_REPETICIONChanging(value);
					this.SendPropertyChanging();
					this._ID_REPETICION = value;
					this.SendPropertyChanged("ID_REPETICION");
					this.OnID_REPETICIONChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FECHA", DbType="DateTime NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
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
					this.OnFECHAChanging(value);
					// PropertyChanging goes out before the field changes. This lets a tracking
					// DataContext record the original value first.
					this.SendPropertyChanging();
					this._FECHA = value;
					this.SendPropertyChanged("FECHA");
					this.OnFECHAChanged();
				}
			}
		}
		
		/// <summary>
		/// SQL Time columns map to TimeSpan values here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HORA_INI", DbType="Time NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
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
					this.OnHORA_INIChanging(value);
					this.SendPropertyChanging();
					this._HORA_INI = value;
					this.SendPropertyChanged("HORA_INI");
					this.OnHORA_INIChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HORA_FIN", DbType="Time NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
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
					this.OnHORA_FINChanging(value);
					this.SendPropertyChanging();
					this._HORA_FIN = value;
					this.SendPropertyChanged("HORA_FIN");
					this.OnHORA_FINChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_SALA", DbType="Int NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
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
					// Locked the same way as ID_RESERVA, but by the SALA reference.
					if (this._SALA.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnID_SALAChanging(value);
					this.SendPropertyChanging();
					this._ID_SALA = value;
					this.SendPropertyChanged("ID_SALA");
					this.OnID_SALAChanged();
				}
			}
		}
		
		/// <summary>
		/// One character from an NChar(1) NOT NULL column. A new instance starts with '\0' until
		/// set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ESTADO", DbType="NChar(1) NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
		public char ESTADO
		{
			get
			{
				return this._ESTADO;
			}
			set
			{
				if ((this._ESTADO != value))
				{
					this.OnESTADOChanging(value);
					this.SendPropertyChanging();
					this._ESTADO = value;
					this.SendPropertyChanged("ESTADO");
					this.OnESTADOChanged();
				}
			}
		}
		
		/// <summary>
		/// EmitDefaultValue=false lets the serializer omit this member whenever the getter returns
		/// null.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_REPETICION_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE", Storage="_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE", ThisKey="ID_RESERVA,ID_REPETICION", OtherKey="ID_RESERVA,ID_REPETICION")]
		[global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
		public EntitySet<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> RESERVA_REPETICION_CONVOCATORIA_ASISTENTE
		{
			get
			{
				// During serialization an unloaded set is reported as null. Serialization
				// therefore neither forces a deferred load nor writes an empty list.
				if ((serializing 
							&& (this._RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.HasLoadedOrAssignedValues == false)))
				{
					return null;
				}
				return this._RESERVA_REPETICION_CONVOCATORIA_ASISTENTE;
			}
			set
			{
				// Assign replaces the set's contents, not the set object, so the callbacks wired
				// in Initialize stay in place.
				this._RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_REPETICION_RESERVA_REPETICION_TIPO_RECURSO", Storage="_RESERVA_REPETICION_TIPO_RECURSO", ThisKey="ID_RESERVA,ID_REPETICION", OtherKey="ID_RESERVA,ID_REPETICION")]
		[global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
		public EntitySet<RESERVA_REPETICION_TIPO_RECURSO> RESERVA_REPETICION_TIPO_RECURSO
		{
			get
			{
				if ((serializing 
							&& (this._RESERVA_REPETICION_TIPO_RECURSO.HasLoadedOrAssignedValues == false)))
				{
					return null;
				}
				return this._RESERVA_REPETICION_TIPO_RECURSO;
			}
			set
			{
				this._RESERVA_REPETICION_TIPO_RECURSO.Assign(value);
			}
		}
		
		/// <summary>
		/// No DataMember attribute here, so only ID_SALA travels in serialized form.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SALA_RESERVA_REPETICION", Storage="_SALA", ThisKey="ID_SALA", OtherKey="ID_SALA", IsForeignKey=true)]
		public SALA SALA
		{
			get
			{
				return this._SALA.Entity;
			}
			set
			{
				SALA previousValue = this._SALA.Entity;
				// Proceeds when the room differs or nothing is loaded yet, so a first assignment
				// of null still marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._SALA.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove. A handler that sets SALA back to
						// null then finds no change and returns.
						this._SALA.Entity = null;
						previousValue.RESERVA_REPETICION.Remove(this);
					}
					this._SALA.Entity = value;
					if ((value != null))
					{
						value.RESERVA_REPETICION.Add(this);
						// Written to the field directly, because the ID_SALA setter would throw
						// now that SALA is assigned. A null room gives 0.
						this._ID_SALA = value.ID_SALA;
					}
					else
					{
						this._ID_SALA = default(int);
					}
					this.SendPropertyChanged("SALA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_RESERVA_REPETICION", Storage="_RESERVA", ThisKey="ID_RESERVA", OtherKey="ID_RESERVA", IsForeignKey=true)]
		public RESERVA RESERVA
		{
			get
			{
				return this._RESERVA.Entity;
			}
			set
			{
				RESERVA previousValue = this._RESERVA.Entity;
				if (((previousValue != value) 
							|| (this._RESERVA.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._RESERVA.Entity = null;
						previousValue.RESERVA_REPETICION.Remove(this);
					}
					this._RESERVA.Entity = value;
					if ((value != null))
					{
						value.RESERVA_REPETICION.Add(this);
						// This rewrites half of the primary key. Assigning a RESERVA whose
						// ID_RESERVA is 12 makes the key (12, ID_REPETICION), and null makes it
						// (0, ID_REPETICION).
						this._ID_RESERVA = value.ID_RESERVA;
					}
					else
					{
						this._ID_RESERVA = default(int);
					}
					this.SendPropertyChanged("RESERVA");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Runs when an entity is added to the set. The child's RESERVA_REPETICION setter then
		/// copies this row's ID_RESERVA and ID_REPETICION into it.
		/// </summary>
		private void attach_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE(RESERVA_REPETICION_CONVOCATORIA_ASISTENTE entity)
		{
			this.SendPropertyChanging();
			entity.RESERVA_REPETICION = this;
		}
		
		/// <summary>
		/// Runs on removal. The child's setter resets its ID_RESERVA and ID_REPETICION to 0.
		/// </summary>
		private void detach_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE(RESERVA_REPETICION_CONVOCATORIA_ASISTENTE entity)
		{
			this.SendPropertyChanging();
			entity.RESERVA_REPETICION = null;
		}
		
		private void attach_RESERVA_REPETICION_TIPO_RECURSO(RESERVA_REPETICION_TIPO_RECURSO entity)
		{
			this.SendPropertyChanging();
			entity.RESERVA_REPETICION = this;
		}
		
		private void detach_RESERVA_REPETICION_TIPO_RECURSO(RESERVA_REPETICION_TIPO_RECURSO entity)
		{
			this.SendPropertyChanging();
			entity.RESERVA_REPETICION = null;
		}
		
		private void Initialize()
		{
			// Each set is built with this row's attach and detach methods. Adding or removing
			// through the collection then keeps each child's back reference and key in step.
			this._RESERVA_REPETICION_CONVOCATORIA_ASISTENTE = new EntitySet<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE>(new Action<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE>(this.attach_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE), new Action<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE>(this.detach_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE));
			this._RESERVA_REPETICION_TIPO_RECURSO = new EntitySet<RESERVA_REPETICION_TIPO_RECURSO>(new Action<RESERVA_REPETICION_TIPO_RECURSO>(this.attach_RESERVA_REPETICION_TIPO_RECURSO), new Action<RESERVA_REPETICION_TIPO_RECURSO>(this.detach_RESERVA_REPETICION_TIPO_RECURSO));
			// Empty references, so ID_SALA and ID_RESERVA start out directly settable.
			this._SALA = default(EntityRef<SALA>);
			this._RESERVA = default(EntityRef<RESERVA>);
			OnCreated();
		}
		
		[global::System.Runtime.Serialization.OnDeserializingAttribute()]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		public void OnDeserializing(global::System.Runtime.Serialization.StreamingContext context)
		{
			// The constructor is skipped on deserialization, so the sets and references are
			// rebuilt here before members are read in.
			this.Initialize();
		}
		
		[global::System.Runtime.Serialization.OnSerializingAttribute()]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		public void OnSerializing(global::System.Runtime.Serialization.StreamingContext context)
		{
			// Makes the collection getters return null for unloaded sets until OnSerialized clears
			// the flag.
			this.serializing = true;
		}
		
		[global::System.Runtime.Serialization.OnSerializedAttribute()]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		public void OnSerialized(global::System.Runtime.Serialization.StreamingContext context)
		{
			this.serializing = false;
		}
	}
}
#pragma warning restore 1591
