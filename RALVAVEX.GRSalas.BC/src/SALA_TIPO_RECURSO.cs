/*
 * Maps one row of dbo.SALA_TIPO_RECURSO, which links a SALA to a TIPO_RECURSO through the pair
 * ID_SALA and ID_TIPO_RECURSO, and also holds an optional EMAIL_RESPONSABLE. The two IDs together
 * form the primary key. Each property setter raises PropertyChanging before the write and
 * PropertyChanged after it, so LINQ to SQL change tracking and other listeners see every change.
 * The SALA and TIPO_RECURSO references keep the key fields and the parents' SALA_TIPO_RECURSO
 * collections in step. Once a reference has been loaded or assigned, its key can no longer be set
 * directly. Initialize prepares both references on construction and again before DataContract
 * deserialization.
 */
namespace RALVAVEX.GRSalas.BC
{
    using System;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [Table(Name="dbo.SALA_TIPO_RECURSO")]
    [DataContract()]
    public class SALA_TIPO_RECURSO : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared args object with an empty property name is sent for every PropertyChanging
        /// notice, signalling that some property of this entity is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        private int _ID_SALA;
        
        private int _ID_TIPO_RECURSO;
        
        private string _EMAIL_RESPONSABLE;
        
        /// <summary>
        /// Holds the parent SALA; while it is still in its default, unloaded state, ID_SALA may be
        /// set directly.
        /// </summary>
        private EntityRef<SALA> _SALA;
        
        private EntityRef<TIPO_RECURSO> _TIPO_RECURSO;

        public SALA_TIPO_RECURSO()
        {
            this.Initialize();
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_SALA", DbType="Int NOT NULL", IsPrimaryKey=true)]
        [DataMember(Order=1)]
        public int ID_SALA
        {
            get
            {
                return this._ID_SALA;
            }
            set
            {
                // Notices are raised only on a real change, and once the SALA reference holds a
                // value the key must be changed through SALA instead, otherwise the exception
                // below is thrown.
                if ((this._ID_SALA != value))
                {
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
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_TIPO_RECURSO", DbType="Int NOT NULL", IsPrimaryKey=true)]
        [DataMember(Order=2)]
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
                    this.SendPropertyChanging();
                    this._ID_TIPO_RECURSO = value;
                    this.SendPropertyChanged("ID_TIPO_RECURSO");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EMAIL_RESPONSABLE", DbType="NVarChar(250)")]
        [DataMember(Order=3)]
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
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="SALA_SALA_TIPO_RECURSO", Storage="_SALA", ThisKey="ID_SALA", OtherKey="ID_SALA", IsForeignKey=true)]
        public SALA SALA
        {
            get
            {
                return this._SALA.Entity;
            }
            set
            {
                SALA previousValue = this._SALA.Entity;
                // The body also runs when the reference was never loaded or assigned, so a first
                // assignment takes effect even when it equals the current value, such as assigning
                // null at the start.
                if (((previousValue != value) 
                            || (this._SALA.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before this row is removed from the old
                        // parent's collection, so any call back into this setter from that
                        // collection finds no previous parent and does nothing further.
                        this._SALA.Entity = null;
                        previousValue.SALA_TIPO_RECURSO.Remove(this);
                    }
                    this._SALA.Entity = value;
                    if ((value != null))
                    {
                        // Adds this row to the new parent's collection and copies the parent's key
                        // straight into the field, bypassing the ID_SALA setter and its exception;
                        // for example, a SALA with ID_SALA 7 leaves this row's ID_SALA at 7.
                        value.SALA_TIPO_RECURSO.Add(this);
                        this._ID_SALA = value.ID_SALA;
                    }
                    else
                    {
                        // With no parent, the key falls back to 0.
                        this._ID_SALA = default(int);
                    }
                    this.SendPropertyChanged("SALA");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIPO_RECURSO_SALA_TIPO_RECURSO", Storage="_TIPO_RECURSO", ThisKey="ID_TIPO_RECURSO", OtherKey="ID_TIPO_RECURSO", IsForeignKey=true)]
        public TIPO_RECURSO TIPO_RECURSO
        {
            get
            {
                return this._TIPO_RECURSO.Entity;
            }
            set
            {
                // Works like the SALA setter: it detaches from the old TIPO_RECURSO, attaches to
                // the new one and copies its ID_TIPO_RECURSO, or resets the key to 0 when set to
                // null.
                TIPO_RECURSO previousValue = this._TIPO_RECURSO.Entity;
                if (((previousValue != value) 
                            || (this._TIPO_RECURSO.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._TIPO_RECURSO.Entity = null;
                        previousValue.SALA_TIPO_RECURSO.Remove(this);
                    }
                    this._TIPO_RECURSO.Entity = value;
                    if ((value != null))
                    {
                        value.SALA_TIPO_RECURSO.Add(this);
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
        /// Resets both references to the empty state. It is called from the constructor and from
        /// OnDeserializing, because DataContract deserialization does not run the constructor.
        /// </summary>
        private void Initialize()
        {
            this._SALA = default(EntityRef<SALA>);
            this._TIPO_RECURSO = default(EntityRef<TIPO_RECURSO>);
        }

        /// <summary>
        /// Este método se ejecuta antes que el objeto sea deserializado. 
        /// </summary>
        [OnDeserializing, EditorBrowsable(EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            this.Initialize();
        }
    }
}
