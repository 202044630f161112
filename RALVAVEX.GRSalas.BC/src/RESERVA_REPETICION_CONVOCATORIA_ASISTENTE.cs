/*
 * Maps one row of dbo.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE, keyed by ID_RESERVA,
 * ID_REPETICION and EMAIL_ASISTENTE. The row links to two parents. RESERVA_CONVOCATORIA joins on
 * ID_RESERVA alone, and RESERVA_REPETICION joins on ID_RESERVA with ID_REPETICION. The key columns
 * are shared state: each association setter copies its parent's key into them. Once a parent
 * reference is loaded or assigned, the key columns it covers refuse direct changes. Initialize
 * resets both references at construction and before deserialization.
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
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE")]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	public partial class RESERVA_REPETICION_CONVOCATORIA_ASISTENTE : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID_RESERVA;
		
		private int _ID_REPETICION;
		
		private string _EMAIL_ASISTENTE;
		
		private string _NOMBRE_ASISTENTE;
		
		/// <summary>
		/// Its state locks ID_RESERVA only.
		/// </summary>
		private EntityRef<RESERVA_CONVOCATORIA> _RESERVA_CONVOCATORIA;
		
		/// <summary>
		/// Its state locks both ID_RESERVA and ID_REPETICION.
		/// </summary>
		private EntityRef<RESERVA_REPETICION> _RESERVA_REPETICION;

		#region Extensibility Method Declarations
		partial void OnCreated();
		partial void OnID_RESERVAChanging(int value);
		partial void OnID_RESERVAChanged();
		partial void OnID_REPETICIONChanging(int value);
		partial void OnID_REPETICIONChanged();
		partial void OnEMAIL_ASISTENTEChanging(string value);
		partial void OnEMAIL_ASISTENTEChanged();
		partial void OnNOMBRE_ASISTENTEChanging(string value);
		partial void OnNOMBRE_ASISTENTEChanged();
		#endregion

		public RESERVA_REPETICION_CONVOCATORIA_ASISTENTE()
		{
			this.Initialize();
		}
		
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
					// ID_RESERVA feeds both associations, so it is locked as soon as either
					// reference is loaded or assigned.
					if (this._RESERVA_CONVOCATORIA.HasLoadedOrAssignedValue || this._RESERVA_REPETICION.HasLoadedOrAssignedValue)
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
					// Only the RESERVA_REPETICION association uses this column, so only that
					// reference locks it.
					if (this._RESERVA_REPETICION.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnID_REPETICIONChanging(value);
					this.SendPropertyChanging();
					this._ID_REPETICION = value;
					this.SendPropertyChanged("ID_REPETICION");
					this.OnID_REPETICIONChanged();
				}
			}
		}
		
		/// <summary>
		/// Third part of the primary key. CanBeNull=false keeps it from being null in the mapping.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EMAIL_ASISTENTE", DbType="NVarChar(250) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		public string EMAIL_ASISTENTE
		{
			get
			{
				return this._EMAIL_ASISTENTE;
			}
			set
			{
				if ((this._EMAIL_ASISTENTE != value))
				{
					this.OnEMAIL_ASISTENTEChanging(value);
					this.SendPropertyChanging();
					this._EMAIL_ASISTENTE = value;
					this.SendPropertyChanged("EMAIL_ASISTENTE");
					this.OnEMAIL_ASISTENTEChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NOMBRE_ASISTENTE", DbType="NVarChar(250)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		public string NOMBRE_ASISTENTE
		{
			get
			{
				return this._NOMBRE_ASISTENTE;
			}
			set
			{
				if ((this._NOMBRE_ASISTENTE != value))
				{
					this.OnNOMBRE_ASISTENTEChanging(value);
					this.SendPropertyChanging();
					this._NOMBRE_ASISTENTE = value;
					this.SendPropertyChanged("NOMBRE_ASISTENTE");
					this.OnNOMBRE_ASISTENTEChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_CONVOCATORIA_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE", Storage="_RESERVA_CONVOCATORIA", ThisKey="ID_RESERVA", OtherKey="ID_RESERVA", IsForeignKey=true)]
		public RESERVA_CONVOCATORIA RESERVA_CONVOCATORIA
		{
			get
			{
				return this._RESERVA_CONVOCATORIA.Entity;
			}
			set
			{
				RESERVA_CONVOCATORIA previousValue = this._RESERVA_CONVOCATORIA.Entity;
				// Proceeds when the parent differs or nothing is loaded yet, so a first assignment
				// of null marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._RESERVA_CONVOCATORIA.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove. A collection handler that sets
						// this property back to null then finds no change.
						this._RESERVA_CONVOCATORIA.Entity = null;
						previousValue.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Remove(this);
					}
					this._RESERVA_CONVOCATORIA.Entity = value;
					if ((value != null))
					{
						value.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Add(this);
						// Both association setters write _ID_RESERVA, so the last one assigned
						// decides it. A RESERVA_CONVOCATORIA with ID 5, then a RESERVA_REPETICION
						// with (8, 2), leaves ID_RESERVA at 8.
						this._ID_RESERVA = value.ID_RESERVA;
					}
					else
					{
						this._ID_RESERVA = default(int);
					}
					this.SendPropertyChanged("RESERVA_CONVOCATORIA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_REPETICION_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE", Storage="_RESERVA_REPETICION", ThisKey="ID_RESERVA,ID_REPETICION", OtherKey="ID_RESERVA,ID_REPETICION", IsForeignKey=true)]
		public RESERVA_REPETICION RESERVA_REPETICION
		{
			get
			{
				return this._RESERVA_REPETICION.Entity;
			}
			set
			{
				RESERVA_REPETICION previousValue = this._RESERVA_REPETICION.Entity;
				if (((previousValue != value) 
							|| (this._RESERVA_REPETICION.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Clearing first keeps a nested null assignment from the old parent's
						// detach handler from doing anything.
						this._RESERVA_REPETICION.Entity = null;
						previousValue.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Remove(this);
					}
					// The reference is set before Add. When the parent's attach handler assigns
					// this row back, it sees the same parent and stops.
					this._RESERVA_REPETICION.Entity = value;
					if ((value != null))
					{
						value.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Add(this);
						// Copies both key halves. A parent with ID_RESERVA 7 and ID_REPETICION 3
						// gives this row 7 and 3, and null gives 0 and 0.
						this._ID_RESERVA = value.ID_RESERVA;
						this._ID_REPETICION = value.ID_REPETICION;
					}
					else
					{
						this._ID_RESERVA = default(int);
						this._ID_REPETICION = default(int);
					}
					this.SendPropertyChanged("RESERVA_REPETICION");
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
		
		private void Initialize()
		{
			// Both references start empty and unloaded, so the key columns begin settable.
			this._RESERVA_CONVOCATORIA = default(EntityRef<RESERVA_CONVOCATORIA>);
			this._RESERVA_REPETICION = default(EntityRef<RESERVA_REPETICION>);
			OnCreated();
		}
		
		[global::System.Runtime.Serialization.OnDeserializingAttribute()]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		public void OnDeserializing(global::System.Runtime.Serialization.StreamingContext context)
		{
			// The constructor is skipped on deserialization, so the references are reset here
			// first.
			this.Initialize();
		}
	}
}
#pragma warning restore 1591
