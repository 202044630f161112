/*
 * Maps one row of dbo.RESERVA_CONVOCATORIA_ASISTENTE for LINQ to SQL and for data-contract
 * serialization. A row is keyed by ID_RESERVA plus EMAIL_ASISTENTE and links to its parent
 * RESERVA_CONVOCATORIA through ID_RESERVA. Every setter raises PropertyChanging before writing and
 * PropertyChanged after. Once the parent link is loaded or assigned, ID_RESERVA can change only by
 * reassigning RESERVA_CONVOCATORIA, which copies the parent's key.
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
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RESERVA_CONVOCATORIA_ASISTENTE")]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	public partial class RESERVA_CONVOCATORIA_ASISTENTE : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance serves every PropertyChanging raise. Its empty name signals that the
		/// object as a whole is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID_RESERVA;
		
		private string _EMAIL_ASISTENTE;
		
		private string _NOMBRE_ASISTENTE;
		
		/// <summary>
		/// Its HasLoadedOrAssignedValue flag decides whether ID_RESERVA may still be set directly.
		/// </summary>
		private EntityRef<RESERVA_CONVOCATORIA> _RESERVA_CONVOCATORIA;

		#region Extensibility Method Declarations
		partial void OnCreated();
		partial void OnID_RESERVAChanging(int value);
		partial void OnID_RESERVAChanged();
		partial void OnEMAIL_ASISTENTEChanging(string value);
		partial void OnEMAIL_ASISTENTEChanged();
		partial void OnNOMBRE_ASISTENTEChanging(string value);
		partial void OnNOMBRE_ASISTENTEChanged();
		#endregion

		public RESERVA_CONVOCATORIA_ASISTENTE()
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
					// A loaded parent would disagree with a directly changed key, so this throws.
					// Reassign RESERVA_CONVOCATORIA instead.
					if (this._RESERVA_CONVOCATORIA.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					// The Changing hook runs before any event, so an exception thrown there leaves
					// the field and listeners untouched.
					this.OnID_RESERVAChanging(value);
					this.SendPropertyChanging();
					this._ID_RESERVA = value;
					this.SendPropertyChanged("ID_RESERVA");
					this.OnID_RESERVAChanged();
				}
			}
		}
		
		/// <summary>
		/// Second half of the primary key. CanBeNull=false keeps it from being null in the mapping.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EMAIL_ASISTENTE", DbType="NVarChar(250) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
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
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_CONVOCATORIA_RESERVA_CONVOCATORIA_ASISTENTE", Storage="_RESERVA_CONVOCATORIA", ThisKey="ID_RESERVA", OtherKey="ID_RESERVA", IsForeignKey=true)]
		public RESERVA_CONVOCATORIA RESERVA_CONVOCATORIA
		{
			get
			{
				return this._RESERVA_CONVOCATORIA.Entity;
			}
			set
			{
				RESERVA_CONVOCATORIA previousValue = this._RESERVA_CONVOCATORIA.Entity;
				// Proceeds when the parent differs, or when nothing is loaded yet. So even a first
				// assignment of null marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._RESERVA_CONVOCATORIA.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove. If the old parent's collection
						// handler sets this property to null, that nested call finds nothing to
						// change.
						this._RESERVA_CONVOCATORIA.Entity = null;
						previousValue.RESERVA_CONVOCATORIA_ASISTENTE.Remove(this);
					}
					this._RESERVA_CONVOCATORIA.Entity = value;
					if ((value != null))
					{
						value.RESERVA_CONVOCATORIA_ASISTENTE.Add(this);
						// Writes the field directly, bypassing the ID_RESERVA setter that would
						// now throw. No PropertyChanged is raised for ID_RESERVA itself. With a
						// null parent the key becomes 0.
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
			// An empty, unloaded reference, so ID_RESERVA starts out settable.
			this._RESERVA_CONVOCATORIA = default(EntityRef<RESERVA_CONVOCATORIA>);
			OnCreated();
		}
		
		[global::System.Runtime.Serialization.OnDeserializingAttribute()]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		public void OnDeserializing(global::System.Runtime.Serialization.StreamingContext context)
		{
			// Deserialization skips the constructor, so this restores the empty reference before
			// members are read.
			this.Initialize();
		}
	}
}
#pragma warning restore 1591
