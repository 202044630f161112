/*
 * Maps one row of a join table that pairs a reservation with a resource type for LINQ to SQL and
 * data-contract serialization, keyed by both integer IDs together. The key properties and the two
 * association properties keep each other in step: once an association holds a loaded or assigned
 * entity, writing its key directly throws, while assigning the entity copies its key. Each real
 * change raises PropertyChanging before the field is written and PropertyChanged after. Initialize
 * resets both references at construction and again before deserialization.
 */
namespace RALVAVEX.GRSalas.BC
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;
    using System.Runtime.Serialization;

    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RESERVA_TIPO_RECURSO")]
    [DataContract]
    public class RESERVA_TIPO_RECURSO : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// The changing event never names a property, so one shared instance serves every call
        /// instead of a new one each time.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private int _ID_RESERVA;

        private int _ID_TIPO_RECURSO;

        private EntityRef<TIPO_RECURSO> _TIPO_RECURSO;

        private EntityRef<RESERVA> _RESERVA;

        public RESERVA_TIPO_RECURSO()
        {
            this.Initialize();
        }

        /// <summary>
        /// ID_RESERVA and ID_TIPO_RECURSO together form the composite primary key; the DataMember
        /// orders fix their order when serialized.
        /// </summary>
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
                // Writing the current value does nothing and raises no events.
                if ((this._ID_RESERVA != value))
                {
                    // A key that disagreed with an already loaded or assigned RESERVA would break
                    // the association, so the key must be changed through RESERVA instead.
                    if (this._RESERVA.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    // Changing is raised before the write so a listener still sees the old value.
                    this.SendPropertyChanging();
                    this._ID_RESERVA = value;
                    this.SendPropertyChanged("ID_RESERVA");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_TIPO_RECURSO", DbType="Int NOT NULL", IsPrimaryKey=true)]
        [DataMember(Order = 2)]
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
                    // Same guard as ID_RESERVA, against the loaded or assigned TIPO_RECURSO.
                    if (this._TIPO_RECURSO.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._ID_TIPO_RECURSO = value;
                    this.SendPropertyChanged("ID_TIPO_RECURSO");
                }
            }
        }

        /// <summary>
        /// Only the keys carry DataMember, so this reference is not serialized; it is rebuilt from
        /// ID_TIPO_RECURSO.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIPO_RECURSO_RESERVA_TIPO_RECURSO", Storage="_TIPO_RECURSO", ThisKey="ID_TIPO_RECURSO", 
            OtherKey="ID_TIPO_RECURSO", IsForeignKey=true)]
        public TIPO_RECURSO TIPO_RECURSO
        {
            get
            {
                return this._TIPO_RECURSO.Entity;
            }
            set
            {
                TIPO_RECURSO previousValue = this._TIPO_RECURSO.Entity;
                // Also runs when the value is unchanged but nothing was loaded or assigned yet, so
                // assigning null to a fresh row still marks the reference assigned and zeroes the
                // key.
                if (((previousValue != value) 
                            || (this._TIPO_RECURSO.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before the row leaves the old parent's
                        // collection, so it no longer points at that parent during removal.
                        this._TIPO_RECURSO.Entity = null;
                        previousValue.RESERVA_TIPO_RECURSO.Remove(this);
                    }
                    this._TIPO_RECURSO.Entity = value;
                    if ((value != null))
                    {
                        value.RESERVA_TIPO_RECURSO.Add(this);
                        // Writing the backing field skips the key setter, which would now throw
                        // because the reference holds a value; a parent with ID_TIPO_RECURSO 7
                        // sets the key to 7.
                        this._ID_TIPO_RECURSO = value.ID_TIPO_RECURSO;
                    }
                    else
                    {
                        // Removing the association resets the key to 0.
                        this._ID_TIPO_RECURSO = default(int);
                    }
                    this.SendPropertyChanged("TIPO_RECURSO");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="RESERVA_RESERVA_TIPO_RECURSO", Storage="_RESERVA", ThisKey="ID_RESERVA", OtherKey="ID_RESERVA", 
            IsForeignKey=true)]
        public RESERVA RESERVA
        {
            get
            {
                return this._RESERVA.Entity;
            }
            set
            {
                // Mirrors the TIPO_RECURSO setter, keeping ID_RESERVA in step with the assigned
                // reservation.
                RESERVA previousValue = this._RESERVA.Entity;
                if (((previousValue != value) 
                            || (this._RESERVA.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._RESERVA.Entity = null;
                        previousValue.RESERVA_TIPO_RECURSO.Remove(this);
                    }
                    this._RESERVA.Entity = value;
                    if ((value != null))
                    {
                        value.RESERVA_TIPO_RECURSO.Add(this);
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
                // With no subscribers nothing is raised.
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
            // A default EntityRef holds no loaded or assigned value, so the key setters stay
            // allowed until an association is set.
            this._TIPO_RECURSO = default(EntityRef<TIPO_RECURSO>);
            this._RESERVA = default(EntityRef<RESERVA>);
        }

        /// <summary>
        /// The serializer does not run the constructor, so the references are reset here before
        /// members are filled in.
        /// </summary>
        [global::System.Runtime.Serialization.OnDeserializingAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            this.Initialize();
        }
    }
}
