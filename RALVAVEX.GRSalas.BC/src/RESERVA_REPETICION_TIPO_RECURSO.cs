/*
 * Maps one row of dbo.RESERVA_REPETICION_TIPO_RECURSO, keyed by ID_RESERVA, ID_REPETICION and
 * ID_TIPO_RECURSO, with a GESTIONADO flag. The row links to a RESERVA_REPETICION through the first
 * two key columns and to a TIPO_RECURSO through the third. Each association setter copies its
 * parent's key into those columns and keeps the parent's child collection in step. Once a
 * reference is loaded or assigned, the key columns it covers can no longer be set directly.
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
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RESERVA_REPETICION_TIPO_RECURSO")]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	public partial class RESERVA_REPETICION_TIPO_RECURSO : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance serves every PropertyChanging raise, naming no property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID_RESERVA;
		
		private int _ID_REPETICION;
		
		private int _ID_TIPO_RECURSO;
		
		private bool _GESTIONADO;
		
		/// <summary>
		/// Locks ID_RESERVA and ID_REPETICION once it is loaded or assigned.
		/// </summary>
		private EntityRef<RESERVA_REPETICION> _RESERVA_REPETICION;
		
		/// <summary>
		/// Locks ID_TIPO_RECURSO once it is loaded or assigned.
		/// </summary>
		private EntityRef<TIPO_RECURSO> _TIPO_RECURSO;

		#region Extensibility Method Declarations
		partial void OnCreated();
		partial void OnID_RESERVAChanging(int value);
		partial void OnID_RESERVAChanged();
		partial void OnID_REPETICIONChanging(int value);
		partial void OnID_REPETICIONChanged();
		partial void OnID_TIPO_RECURSOChanging(int value);
		partial void OnID_TIPO_RECURSOChanged();
		partial void OnGESTIONADOChanging(bool value);
		partial void OnGESTIONADOChanged();
		#endregion

		public RESERVA_REPETICION_TIPO_RECURSO()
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
					// Both halves of the RESERVA_REPETICION key are guarded by that one reference.
					// Change them by reassigning RESERVA_REPETICION.
					if (this._RESERVA_REPETICION.HasLoadedOrAssignedValue)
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
					// Same guard as ID_RESERVA, since the association joins on both columns
					// together.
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
		/// Third key part and foreign key to TIPO_RECURSO, guarded by that reference.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_TIPO_RECURSO", DbType="Int NOT NULL", IsPrimaryKey=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		public int ID_TIPO_RECURSO
		{
			get
			{
				return this._ID_TIPO_RECURSO;
			}
			set
			{
				if ((this._ID_TIPO_RECURSO != value))
				{
					if (this._TIPO_RECURSO.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnID_TIPO_RECURSOChanging(value);
					this.SendPropertyChanging();
					this._ID_TIPO_RECURSO = value;
					this.SendPropertyChanged("ID_TIPO_RECURSO");
					this.OnID_TIPO_RECURSOChanged();
				}
			}
		}
		
		/// <summary>
		/// A Bit NOT NULL column, false on a new instance until set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GESTIONADO", DbType="Bit NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		public bool GESTIONADO
		{
			get
			{
				return this._GESTIONADO;
			}
			set
			{
				if ((this._GESTIONADO != value))
				{
					this.OnGESTIONADOChanging(value);
					this.SendPropertyChanging();
					this._GESTIONADO = value;
					this.SendPropertyChanged("GESTIONADO");
					this.OnGESTIONADOChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_REPETICION_RESERVA_REPETICION_TIPO_RECURSO", Storage="_RESERVA_REPETICION", ThisKey="ID_RESERVA,ID_REPETICION", OtherKey="ID_RESERVA,ID_REPETICION", IsForeignKey=true)]
		public RESERVA_REPETICION RESERVA_REPETICION
		{
			get
			{
				return this._RESERVA_REPETICION.Entity;
			}
			set
			{
				RESERVA_REPETICION previousValue = this._RESERVA_REPETICION.Entity;
				// Proceeds when the parent differs or nothing is loaded yet, so a first assignment
				// of null still marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._RESERVA_REPETICION.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared before Remove. If the old parent's detach handler sets this
						// property to null, it finds previousValue already null and returns.
						this._RESERVA_REPETICION.Entity = null;
						previousValue.RESERVA_REPETICION_TIPO_RECURSO.Remove(this);
					}
					// The reference is set before Add. The parent's attach handler then assigns
					// the same parent back, which changes nothing.
					this._RESERVA_REPETICION.Entity = value;
					if ((value != null))
					{
						value.RESERVA_REPETICION_TIPO_RECURSO.Add(this);
						// Copies both key halves at once. A parent with (4, 9) gives this row 4
						// and 9, and a null parent gives 0 and 0. No PropertyChanged is raised for
						// those two columns.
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIPO_RECURSO_RESERVA_REPETICION_TIPO_RECURSO", Storage="_TIPO_RECURSO", ThisKey="ID_TIPO_RECURSO", OtherKey="ID_TIPO_RECURSO", IsForeignKey=true)]
		public TIPO_RECURSO TIPO_RECURSO
		{
			get
			{
				return this._TIPO_RECURSO.Entity;
			}
			set
			{
				TIPO_RECURSO previousValue = this._TIPO_RECURSO.Entity;
				// Same guard as RESERVA_REPETICION. An unloaded reference always proceeds, even
				// for null.
				if (((previousValue != value) 
							|| (this._TIPO_RECURSO.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Clearing before Remove keeps a nested null assignment from the old
						// type's collection handler from doing anything.
						this._TIPO_RECURSO.Entity = null;
						previousValue.RESERVA_REPETICION_TIPO_RECURSO.Remove(this);
					}
					this._TIPO_RECURSO.Entity = value;
					if ((value != null))
					{
						value.RESERVA_REPETICION_TIPO_RECURSO.Add(this);
						// Written to the field directly, since the ID_TIPO_RECURSO setter would
						// throw now. A null type gives 0.
						this._ID_TIPO_RECURSO = value.ID_TIPO_RECURSO;
					}
					else
					{
						this._ID_TIPO_RECURSO = default(int);
					}
					this.SendPropertyChanged("TIPO_RECURSO");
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
			// Both references start empty and unloaded, so every key column begins settable.
			this._RESERVA_REPETICION = default(EntityRef<RESERVA_REPETICION>);
			this._TIPO_RECURSO = default(EntityRef<TIPO_RECURSO>);
			OnCreated();
		}
		
		[global::System.Runtime.Serialization.OnDeserializingAttribute()]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		public void OnDeserializing(global::System.Runtime.Serialization.StreamingContext context)
		{
			// Deserialization skips the constructor, so the references are reset here before
			// members are read in.
			this.Initialize();
		}
	}
}
#pragma warning restore 1591
