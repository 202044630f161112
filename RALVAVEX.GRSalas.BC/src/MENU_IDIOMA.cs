/*
 * Maps the dbo.MENU_IDIOMA table, which holds the label text of a menu item in one language, as a
 * LINQ to SQL entity that WCF can serialize. A row is identified by the pair ID_MENU and
 * ID_IDIOMA, and each half is also a foreign key with its own association: MENU points to the menu
 * item and IDIOMA to the language. The association setters keep the collections on the other side
 * and the key fields in step, and a key can no longer be set directly once its association holds a
 * value. Only the three columns are data members, so the related entities are never serialized
 * with it.
 */
namespace RALVAVEX.GRSalas.BC
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    //Linq necesita estas espacios de nombres

    using System.Runtime.Serialization;
    //WCF necesita estos espacios de nombres

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using Avalora.ExceptionManagement;

    [Table(Name = "dbo.MENU_IDIOMA")]
    [DataContract]
    public class MENU_IDIOMA : INotifyPropertyChanging, INotifyPropertyChanged
    {

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private int _ID_MENU;

        private int _ID_IDIOMA;

        private string _TEXTO;

        private EntityRef<IDIOMA> _IDIOMA;

        private EntityRef<MENU> _MENU;

        public MENU_IDIOMA()
        {
            this.Initialize();
        }

        /// <summary>
        /// First half of the composite key; also the foreign key to MENU. Assigning MENU overwrites
        /// it with that menu's ID_MENU.
        /// </summary>
        [Column(Storage = "_ID_MENU", DbType = "Int NOT NULL", IsPrimaryKey = true)]
        [DataMember(Order = 1)]
        public int ID_MENU
        {
            get
            {
                return this._ID_MENU;
            }
            set
            {
                if ((this._ID_MENU != value))
                {
                    // After MENU has been loaded or assigned, the key must change through the MENU
                    // property so that entity and key cannot disagree.
                    if (this._MENU.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._ID_MENU = value;
                    this.SendPropertyChanged("ID_MENU");
                }
            }
        }

        [Column(Storage = "_ID_IDIOMA", DbType = "Int NOT NULL", IsPrimaryKey = true)]
        [DataMember(Order = 2)]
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
                    // Same rule as ID_MENU, guarded by the IDIOMA reference instead.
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

        [Column(Storage = "_TEXTO", DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        [DataMember(Order = 3)]
        public string TEXTO
        {
            get
            {
                return this._TEXTO;
            }
            set
            {
                if ((this._TEXTO != value))
                {
                    this.SendPropertyChanging();
                    this._TEXTO = value;
                    this.SendPropertyChanged("TEXTO");
                }
            }
        }

        [Association(Name = "IDIOMA_MENU_IDIOMA", Storage = "_IDIOMA", ThisKey = "ID_IDIOMA", OtherKey = "ID_IDIOMA", IsForeignKey = true)]
        public IDIOMA IDIOMA
        {
            get
            {
                return this._IDIOMA.Entity;
            }
            set
            {
                IDIOMA previousValue = this._IDIOMA.Entity;
                if (((previousValue != value)
                            || (this._IDIOMA.HasLoadedOrAssignedValue == false)))
                {
                    // Listeners hear about the change before the old link is removed, so they see
                    // the previous state.
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // Cleared before Remove so that any callback on the language side that
                        // sets IDIOMA back to null finds nothing to change and does not recurse.
                        this._IDIOMA.Entity = null;
                        previousValue.MENU_IDIOMA.Remove(this);
                    }
                    this._IDIOMA.Entity = value;
                    if ((value != null))
                    {
                        // Registers this row in the language's collection, then copies its key;
                        // the field is written directly because the ID_IDIOMA setter would throw
                        // now that the reference is assigned.
                        value.MENU_IDIOMA.Add(this);
                        this._ID_IDIOMA = value.ID_IDIOMA;
                    }
                    else
                    {
                        // Clearing the language leaves ID_IDIOMA at 0, since the column is a
                        // non-nullable int.
                        this._ID_IDIOMA = default(int);
                    }
                    this.SendPropertyChanged("IDIOMA");
                }
            }
        }

        [Association(Name = "MENU_MENU_IDIOMA", Storage = "_MENU", ThisKey = "ID_MENU", OtherKey = "ID_MENU", IsForeignKey = true)]
        public MENU MENU
        {
            get
            {
                return this._MENU.Entity;
            }
            set
            {
                MENU previousValue = this._MENU.Entity;
                if (((previousValue != value)
                            || (this._MENU.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // Clearing first means that detach_MENU_IDIOMA on the old menu, which sets
                        // MENU to null, finds the reference already null and does nothing.
                        this._MENU.Entity = null;
                        previousValue.MENU_IDIOMA.Remove(this);
                    }
                    this._MENU.Entity = value;
                    if ((value != null))
                    {
                        // Adding fires attach_MENU_IDIOMA on the new menu, which assigns MENU =
                        // value again; since the reference already holds value, that call is a
                        // no-op.
                        value.MENU_IDIOMA.Add(this);
                        this._ID_MENU = value.ID_MENU;
                    }
                    else
                    {
                        // Without a menu the key falls back to 0, the default of a non-nullable
                        // int.
                        this._ID_MENU = default(int);
                    }
                    this.SendPropertyChanged("MENU");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;



        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // Uses the shared empty-name args, so listeners are not told which property is
                // about to change.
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
        /// Resets both references to their defaults; OnDeserializing reruns it because the
        /// serializer skips the constructor.
        /// </summary>
        void Initialize()
        {
            this._IDIOMA = default(EntityRef<IDIOMA>);
            this._MENU = default(EntityRef<MENU>);
        }

        [System.Runtime.Serialization.OnDeserializingAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            Initialize();
        }

    }
}
