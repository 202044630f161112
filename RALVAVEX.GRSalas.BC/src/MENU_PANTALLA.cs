/*
 * Maps the dbo.MENU_PANTALLA table, which links a menu item to a screen URL, as a LINQ to SQL
 * entity that WCF can serialize. A row is identified by ID_MENU together with URL, so one menu
 * item can have several URLs but never the same one twice. The MENU property keeps the menu's
 * MENU_PANTALLA collection and the ID_MENU column in step, and ID_MENU cannot be set directly once
 * MENU holds a value. The menu reference is not a data member, so only ID_MENU and URL are
 * serialized.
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

    [Table(Name = "dbo.MENU_PANTALLA")]
    [DataContract]
    public class MENU_PANTALLA : INotifyPropertyChanging, INotifyPropertyChanged
    {

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private int _ID_MENU;

        private string _URL;

        private EntityRef<MENU> _MENU;

        public MENU_PANTALLA()
        {
            this.Initialize();
        }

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
                    // Once the menu is loaded or assigned, the key must change through MENU so
                    // that entity and key cannot disagree.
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

        /// <summary>
        /// URL is part of the primary key, so changing it changes which database row this entity
        /// stands for.
        /// </summary>
        [Column(Storage = "_URL", DbType = "NVarChar(250) NOT NULL", CanBeNull = false, IsPrimaryKey = true)]
        [DataMember(Order = 2)]
        public string URL
        {
            get
            {
                return this._URL;
            }
            set
            {
                if ((this._URL != value))
                {
                    this.SendPropertyChanging();
                    this._URL = value;
                    this.SendPropertyChanged("URL");
                }
            }
        }

        [Association(Name = "MENU_MENU_PANTALLA", Storage = "_MENU", ThisKey = "ID_MENU", OtherKey = "ID_MENU", IsForeignKey = true)]
        public MENU MENU
        {
            get
            {
                return this._MENU.Entity;
            }
            set
            {
                MENU previousValue = this._MENU.Entity;
                // Also runs when the reference was never assigned, even if both old and new values
                // are null, so that the reference becomes marked as assigned.
                if (((previousValue != value)
                            || (this._MENU.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // Cleared before Remove because detach_MENU_PANTALLA on the old menu sets
                        // MENU to null; with the reference already null that call changes nothing.
                        this._MENU.Entity = null;
                        previousValue.MENU_PANTALLA.Remove(this);
                    }
                    this._MENU.Entity = value;
                    if ((value != null))
                    {
                        // Adding fires attach_MENU_PANTALLA, which assigns MENU = value again, a
                        // no-op at that point; the key is then copied straight into the field,
                        // since the setter would throw.
                        value.MENU_PANTALLA.Add(this);
                        this._ID_MENU = value.ID_MENU;
                    }
                    else
                    {
                        // Without a menu the key reverts to 0, the default of a non-nullable int.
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

        void Initialize()
        {
            this._MENU = default(EntityRef<MENU>);
        }

        [System.Runtime.Serialization.OnDeserializingAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            // The serializer skips the constructor, so the reference is reset here before the data
            // members are read.
            Initialize();
        }
    }
}
