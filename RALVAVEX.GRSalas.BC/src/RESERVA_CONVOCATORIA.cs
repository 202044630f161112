/*
 * Maps one row of dbo.RESERVA_CONVOCATORIA for LINQ to SQL and DataContract serialization. The row
 * is a string ID_CONVOCATORIA attached one-to-one to a RESERVA through ID_RESERVA, which is both
 * primary key and foreign key, plus two child collections of attendees joined on the same
 * ID_RESERVA. Setters raise change notifications for the DataContext's tracking, and the
 * association members keep both ends of each link in step. During serialization a flag set by
 * OnSerializing and cleared by OnSerialized makes unloaded child collections read as null, so they
 * are left out.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Runtime.Serialization;
namespace RALVAVEX.GRSalas.BC
{
	[Table(Name="dbo.RESERVA_CONVOCATORIA")]
    [DataContract]
    public class RESERVA_CONVOCATORIA : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID_RESERVA;
		
		private string _ID_CONVOCATORIA;
		
		private EntitySet<RESERVA_CONVOCATORIA_ASISTENTE> _RESERVA_CONVOCATORIA_ASISTENTE;
		
		private EntitySet<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> _RESERVA_REPETICION_CONVOCATORIA_ASISTENTE;
		
		private EntityRef<RESERVA> _RESERVA;

        /// <summary>
        /// True only between OnSerializing and OnSerialized; read by the two collection getters.
        /// </summary>
        private bool serializing;

		public RESERVA_CONVOCATORIA()
		{
			this.Initialize();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_RESERVA", DbType="Int NOT NULL", IsPrimaryKey=true)]
        [DataMember(Order = 1)]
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
					// Once the RESERVA reference is loaded or assigned, the key can only change
					// through the RESERVA property; changing it here throws.
					if (this._RESERVA.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ID_RESERVA = value;
					this.SendPropertyChanged("ID_RESERVA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_CONVOCATORIA", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
        [DataMember(Order = 2)]
		public string ID_CONVOCATORIA
		{
			get
			{
				return this._ID_CONVOCATORIA;
			}
			set
			{
				if ((this._ID_CONVOCATORIA != value))
				{
					this.SendPropertyChanging();
					this._ID_CONVOCATORIA = value;
					this.SendPropertyChanged("ID_CONVOCATORIA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_CONVOCATORIA_RESERVA_CONVOCATORIA_ASISTENTE", Storage="_RESERVA_CONVOCATORIA_ASISTENTE", ThisKey="ID_RESERVA", OtherKey="ID_RESERVA")]
        [DataMember(Order = 3, EmitDefaultValue = false)]
		public EntitySet<RESERVA_CONVOCATORIA_ASISTENTE> RESERVA_CONVOCATORIA_ASISTENTE
		{
			get
			{
                // While serializing, a collection that was never loaded or assigned returns null.
                // With EmitDefaultValue false the member is then omitted, and the serializer does
                // not enumerate the set and trigger a database load.
                if (serializing && !this._RESERVA_CONVOCATORIA_ASISTENTE.HasLoadedOrAssignedValues)
                {
                    return null;
                }
				return this._RESERVA_CONVOCATORIA_ASISTENTE;
			}
			set
			{
				// Assign replaces the set's contents, and the attach and detach callbacks run for
				// the entities added and removed.
				this._RESERVA_CONVOCATORIA_ASISTENTE.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_CONVOCATORIA_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE", Storage="_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE", ThisKey="ID_RESERVA", OtherKey="ID_RESERVA")]
        [DataMember(Order = 4, EmitDefaultValue = false)]
		public EntitySet<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> RESERVA_REPETICION_CONVOCATORIA_ASISTENTE
		{
			get
			{
                if (serializing && !this._RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.HasLoadedOrAssignedValues)
                {
                    return null;
                }
				return this._RESERVA_REPETICION_CONVOCATORIA_ASISTENTE;
			}
			set
			{
				this._RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_RESERVA_CONVOCATORIA", Storage="_RESERVA", ThisKey="ID_RESERVA", OtherKey="ID_RESERVA", IsForeignKey=true)]
		public RESERVA RESERVA
		{
			get
			{
				return this._RESERVA.Entity;
			}
			set
			{
				RESERVA previousValue = this._RESERVA.Entity;
				// Runs when the value differs, or when nothing has been loaded or assigned yet
				// even if the value matches.
				if (((previousValue != value) 
							|| (this._RESERVA.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._RESERVA.Entity = null;
						// One-to-one link: the old reservation's back reference is cleared and the
						// new one's is pointed here, each after this side's own reference is
						// updated; the key copies the new ID_RESERVA or falls back to 0.
						previousValue.RESERVA_CONVOCATORIA = null;
					}
					this._RESERVA.Entity = value;
					if ((value != null))
					{
						value.RESERVA_CONVOCATORIA = this;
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
		/// The EntitySet calls this when an attendee is added, so the child's RESERVA_CONVOCATORIA
		/// points back here; the detach callbacks clear it on removal.
		/// </summary>
		private void attach_RESERVA_CONVOCATORIA_ASISTENTE(RESERVA_CONVOCATORIA_ASISTENTE entity)
		{
			this.SendPropertyChanging();
			entity.RESERVA_CONVOCATORIA = this;
		}
		
		private void detach_RESERVA_CONVOCATORIA_ASISTENTE(RESERVA_CONVOCATORIA_ASISTENTE entity)
		{
			this.SendPropertyChanging();
			entity.RESERVA_CONVOCATORIA = null;
		}
		
		private void attach_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE(RESERVA_REPETICION_CONVOCATORIA_ASISTENTE entity)
		{
			this.SendPropertyChanging();
			entity.RESERVA_CONVOCATORIA = this;
		}
		
		private void detach_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE(RESERVA_REPETICION_CONVOCATORIA_ASISTENTE entity)
		{
			this.SendPropertyChanging();
			entity.RESERVA_CONVOCATORIA = null;
		}

		/// <summary>
		/// Creates the two EntitySets wired to the attach and detach callbacks and resets the
		/// RESERVA reference. The constructor and OnDeserializing both run it, since
		/// deserialization skips constructors and the set fields would otherwise stay null.
		/// </summary>
		private void Initialize()
		{
            this._RESERVA_CONVOCATORIA_ASISTENTE = new EntitySet<RESERVA_CONVOCATORIA_ASISTENTE>(new Action<RESERVA_CONVOCATORIA_ASISTENTE>(this.attach_RESERVA_CONVOCATORIA_ASISTENTE), new Action<RESERVA_CONVOCATORIA_ASISTENTE>(this.detach_RESERVA_CONVOCATORIA_ASISTENTE));

            this._RESERVA_REPETICION_CONVOCATORIA_ASISTENTE = new EntitySet<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE>(new Action<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE>(this.attach_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE), new Action<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE>(this.detach_RESERVA_REPETICION_CONVOCATORIA_ASISTENTE));
            this._RESERVA = default(EntityRef<RESERVA>);
		}

        [OnDeserializing]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            Initialize();
        }

        [OnSerializing]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // Set before the serializer reads any member, so the collection getters see it for the
            // whole write.
            serializing = true;
        }

        [OnSerialized]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnSerialized(System.Runtime.Serialization.StreamingContext context)
        {
            serializing = false;
        }
	}
}
