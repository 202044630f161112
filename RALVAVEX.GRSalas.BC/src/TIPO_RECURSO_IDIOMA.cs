/*
 * LINQ to SQL entity for one row of dbo.TIPO_RECURSO_IDIOMA: a description keyed by the pair of
 * ints ID_TIPO_RECURSO and ID_IDIOMA. Each key column is also a foreign key whose parent object
 * sits in an EntityRef. The association setters and the key setters keep the int and the reference
 * in step. Every setter raises PropertyChanging before it writes and PropertyChanged after, and
 * only the three columns are DataContract members.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace RALVAVEX.GRSalas.BC
{
	[System.Data.Linq.Mapping.TableAttribute(Name="dbo.TIPO_RECURSO_IDIOMA")]
	[DataContract()]
	public class TIPO_RECURSO_IDIOMA : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty name is sent for every changing event, so listeners
		/// learn that something is about to change but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID_TIPO_RECURSO;
		
		private int _ID_IDIOMA;
		
		private string _DESC_TIPO_RECURSO;
		
		private EntityRef<IDIOMA> _IDIOMA;
		
		private EntityRef<TIPO_RECURSO> _TIPO_RECURSO;
		public TIPO_RECURSO_IDIOMA()
		{
			this.Initialize();
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_TIPO_RECURSO", DbType="Int NOT NULL", IsPrimaryKey=true)]
		[DataMember(Order=1)]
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
					// Once the parent TIPO_RECURSO is loaded or assigned, the key must come from
					// it, so changing the raw id throws instead of letting the int and the
					// reference disagree.
					if (this._TIPO_RECURSO.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					// Raising Changing before the field is written lets a change tracker capture
					// the original value.
					this.SendPropertyChanging();
					this._ID_TIPO_RECURSO = value;
					this.SendPropertyChanged("ID_TIPO_RECURSO");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_IDIOMA", DbType="Int NOT NULL", IsPrimaryKey=true)]
		[DataMember(Order=2)]
		public int ID_IDIOMA
		{
			get
			{
				return this._ID_IDIOMA;
			}
			set
			{
				if ((this._ID_IDIOMA != value))
				{
					if (this._IDIOMA.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ID_IDIOMA = value;
					this.SendPropertyChanged("ID_IDIOMA");
				}
			}
		}
		
		/// <summary>
		/// The 150-character limit and NOT NULL are not checked here; the setter accepts any
		/// string, including null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DESC_TIPO_RECURSO", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
		[DataMember(Order=3)]
		public string DESC_TIPO_RECURSO
		{
			get
			{
				return this._DESC_TIPO_RECURSO;
			}
			set
			{
				if ((this._DESC_TIPO_RECURSO != value))
				{
					this.SendPropertyChanging();
					this._DESC_TIPO_RECURSO = value;
					this.SendPropertyChanged("DESC_TIPO_RECURSO");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="IDIOMA_TIPO_RECURSO_IDIOMA", Storage="_IDIOMA", ThisKey="ID_IDIOMA", OtherKey="ID_IDIOMA", IsForeignKey=true)]
		public IDIOMA IDIOMA
		{
			get
			{
				return this._IDIOMA.Entity;
			}
			set
			{
				IDIOMA previousValue = this._IDIOMA.Entity;
				// The HasLoadedOrAssignedValue test makes the first assignment run even when the
				// value equals the current one (for example null), so the reference becomes marked
				// as assigned.
				if (((previousValue != value) 
							|| (this._IDIOMA.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// The row is detached from the old parent's collection before it is attached
					// to the new one, so both sides of the link stay consistent.
					if ((previousValue != null))
					{
						this._IDIOMA.Entity = null;
						previousValue.TIPO_RECURSO_IDIOMA.Remove(this);
					}
					this._IDIOMA.Entity = value;
					if ((value != null))
					{
						value.TIPO_RECURSO_IDIOMA.Add(this);
						// The field is written directly because the ID_IDIOMA setter would throw
						// now that the reference holds a value. Assigning a parent whose ID_IDIOMA
						// is 3 sets _ID_IDIOMA to 3.
						this._ID_IDIOMA = value.ID_IDIOMA;
					}
					else
					{
						// Clearing the parent resets the key to 0.
						this._ID_IDIOMA = default(int);
					}
					this.SendPropertyChanged("IDIOMA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIPO_RECURSO_TIPO_RECURSO_IDIOMA", Storage="_TIPO_RECURSO", ThisKey="ID_TIPO_RECURSO", OtherKey="ID_TIPO_RECURSO", IsForeignKey=true)]
		public TIPO_RECURSO TIPO_RECURSO
		{
			get
			{
				return this._TIPO_RECURSO.Entity;
			}
			set
			{
				// Same detach, attach and key-copy sequence as the IDIOMA setter, applied to
				// ID_TIPO_RECURSO.
				TIPO_RECURSO previousValue = this._TIPO_RECURSO.Entity;
				if (((previousValue != value) 
							|| (this._TIPO_RECURSO.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._TIPO_RECURSO.Entity = null;
						previousValue.TIPO_RECURSO_IDIOMA.Remove(this);
					}
					this._TIPO_RECURSO.Entity = value;
					if ((value != null))
					{
						value.TIPO_RECURSO_IDIOMA.Add(this);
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
		
		/// <summary>
		/// Shared by the constructor and the deserialization hook, so both leave the references
		/// empty and unloaded.
		/// </summary>
		private void Initialize()
		{
			this._IDIOMA = default(EntityRef<IDIOMA>);
			this._TIPO_RECURSO = default(EntityRef<TIPO_RECURSO>);
		}
		
		/// <summary>
		/// Runs before members are filled. The associations are not DataMembers, so a deserialized
		/// row carries only its ids and description.
		/// </summary>
		[global::System.Runtime.Serialization.OnDeserializingAttribute()]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		public void OnDeserializing(StreamingContext context)
		{
			this.Initialize();
		}
	}
}
