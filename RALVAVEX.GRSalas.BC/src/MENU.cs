/*
 * Maps the dbo.MENU table as a LINQ to SQL entity that WCF can serialize, and adds static lookups
 * that each open their own DataLinqDataContext from the "conex" connection string. Menu items form
 * a tree: ID_MENU_PADRE points at a parent row, MENU1 holds that parent and MENU2 its children,
 * while MENU_IDIOMA and MENU_PANTALLA hold per-language labels and screen URLs keyed by ID_MENU.
 * Association setters and the EntitySet attach/detach callbacks keep both ends of each link and
 * the foreign-key fields in step, raising PropertyChanging before and PropertyChanged after each
 * change. The serialization hooks rebuild the collections before deserializing and hide unloaded
 * collections while serializing. Each query method wraps failures raised inside it in an Exception
 * that names the method.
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
    using System.Linq;
    using System.Linq.Expressions;
    using Avalora.ExceptionManagement;
    using System.Configuration;

    [Table(Name = "dbo.MENU")]
    [DataContract]
    public class MENU : INotifyPropertyChanging, INotifyPropertyChanged
    {

        /// <summary>
        /// One shared instance with an empty property name is passed on every PropertyChanging, so
        /// listeners are told that the object is about to change without learning which property,
        /// and no new args object is allocated per change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private int _ID_MENU;

        private string _TEXTO;

        private string _URL;

        private string _IMAGE;

        /// <summary>
        /// A null value leaves the item without a parent in the MENU_MENU association, so no
        /// ObtenerHijos call can return it.
        /// </summary>
        private System.Nullable<int> _ID_MENU_PADRE;

        private System.Nullable<bool> _CREAR;

        private System.Nullable<bool> _GUARDAR;

        private System.Nullable<bool> _ELIMINAR;

        /// <summary>
        /// Children of this item: the rows whose ID_MENU_PADRE equals this ID_MENU. Created in
        /// Initialize with callbacks that set or clear each child's MENU1.
        /// </summary>
        private EntitySet<MENU> _MENU2;

        private EntitySet<MENU_IDIOMA> _MENU_IDIOMA;

        private EntitySet<MENU_PANTALLA> _MENU_PANTALLA;

        /// <summary>
        /// Parent of this item, the other end of MENU2. It stays at its default until it is loaded
        /// or assigned, which is what HasLoadedOrAssignedValue reports.
        /// </summary>
        private EntityRef<MENU> _MENU1;

        /// <summary>
        /// True only between OnSerializing and OnSerialized; the collection getters read it to
        /// avoid loading rows during serialization.
        /// </summary>
        private bool serializing;

        public MENU()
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
                // Setters compare first, so assigning the current value raises no events and marks
                // nothing as changed.
                if ((this._ID_MENU != value))
                {
                    this.SendPropertyChanging();
                    this._ID_MENU = value;
                    this.SendPropertyChanged("ID_MENU");
                }
            }
        }

        [Column(Storage = "_TEXTO", DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        [DataMember(Order = 2)]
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

        [Column(Storage = "_URL", DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        [DataMember(Order = 3)]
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

        [Column(Storage = "_IMAGE", DbType = "NVarChar(250)")]
        [DataMember(Order = 4)]
        public string IMAGE
        {
            get
            {
                return this._IMAGE;
            }
            set
            {
                if ((this._IMAGE != value))
                {
                    this.SendPropertyChanging();
                    this._IMAGE = value;
                    this.SendPropertyChanged("IMAGE");
                }
            }
        }

        [Column(Storage = "_ID_MENU_PADRE", DbType = "Int")]
        [DataMember(Order = 5)]
        public System.Nullable<int> ID_MENU_PADRE
        {
            get
            {
                return this._ID_MENU_PADRE;
            }
            set
            {
                if ((this._ID_MENU_PADRE != value))
                {
                    // Once the parent entity is loaded or assigned, the foreign key can only
                    // change through MENU1, which writes the field directly; setting the key here
                    // would let it disagree with the parent object.
                    if (this._MENU1.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._ID_MENU_PADRE = value;
                    this.SendPropertyChanged("ID_MENU_PADRE");
                }
            }
        }

        [Column(Storage = "_CREAR", DbType = "Bit")]
        [DataMember(Order = 6)]
        public System.Nullable<bool> CREAR
        {
            get
            {
                return this._CREAR;
            }
            set
            {
                if ((this._CREAR != value))
                {
                    this.SendPropertyChanging();
                    this._CREAR = value;
                    this.SendPropertyChanged("CREAR");
                }
            }
        }

        [Column(Storage = "_GUARDAR", DbType = "Bit")]
        [DataMember(Order = 7)]
        public System.Nullable<bool> GUARDAR
        {
            get
            {
                return this._GUARDAR;
            }
            set
            {
                if ((this._GUARDAR != value))
                {
                    this.SendPropertyChanging();
                    this._GUARDAR = value;
                    this.SendPropertyChanged("GUARDAR");
                }
            }
        }

        [Column(Storage = "_ELIMINAR", DbType = "Bit")]
        [DataMember(Order = 8)]
        public System.Nullable<bool> ELIMINAR
        {
            get
            {
                return this._ELIMINAR;
            }
            set
            {
                if ((this._ELIMINAR != value))
                {
                    this.SendPropertyChanging();
                    this._ELIMINAR = value;
                    this.SendPropertyChanged("ELIMINAR");
                }
            }
        }

        [Association(Name = "MENU_MENU", Storage = "_MENU2", ThisKey = "ID_MENU", OtherKey = "ID_MENU_PADRE")]
        [DataMember(Order = 9, EmitDefaultValue = false)]
        public EntitySet<MENU> MENU2
        {
            get
            {
                // Returning null for a collection that was never loaded or assigned makes the
                // DataMember with EmitDefaultValue = false omit it, instead of querying the
                // database in the middle of serialization.
                if (this.serializing && !this._MENU2.HasLoadedOrAssignedValues)
                    return null;
                return this._MENU2;
            }
            set
            {
                // Assign replaces the contents through the EntitySet, so the attach and detach
                // callbacks run for the entities added and removed.
                this._MENU2.Assign(value);
            }
        }

        [Association(Name = "MENU_MENU_IDIOMA", Storage = "_MENU_IDIOMA", ThisKey = "ID_MENU", OtherKey = "ID_MENU")]
        [DataMember(Order = 10, EmitDefaultValue = false)]
        public EntitySet<MENU_IDIOMA> MENU_IDIOMA
        {
            get
            {
                if (this.serializing && !this._MENU_IDIOMA.HasLoadedOrAssignedValues)
                    return null;
                return this._MENU_IDIOMA;
            }
            set
            {
                this._MENU_IDIOMA.Assign(value);
            }
        }

        [Association(Name = "MENU_MENU_PANTALLA", Storage = "_MENU_PANTALLA", ThisKey = "ID_MENU", OtherKey = "ID_MENU")]
        [DataMember(Order = 11, EmitDefaultValue = false)]
        public EntitySet<MENU_PANTALLA> MENU_PANTALLA
        {
            get
            {
                if (this.serializing && !this._MENU_PANTALLA.HasLoadedOrAssignedValues)
                    return null;
                return this._MENU_PANTALLA;
            }
            set
            {
                this._MENU_PANTALLA.Assign(value);
            }
        }

        /// <summary>
        /// Not a DataMember, so only the parent-to-child direction is serialized and a child never
        /// carries its parent back, which keeps the object graph free of cycles.
        /// </summary>
        [Association(Name = "MENU_MENU", Storage = "_MENU1", ThisKey = "ID_MENU_PADRE", OtherKey = "ID_MENU", IsForeignKey = true)]
        public MENU MENU1
        {
            get
            {
                return this._MENU1.Entity;
            }
            set
            {
                MENU previousValue = this._MENU1.Entity;
                // The second test lets a first assignment go through even when both old and new
                // values are null, so the reference becomes marked as assigned.
                if (((previousValue != value)
                            || (this._MENU1.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before Remove, because Remove fires
                        // detach_MENU2, which sets MENU1 to null again; with the entity already
                        // null and marked assigned, that nested call finds nothing to change and
                        // returns.
                        this._MENU1.Entity = null;
                        previousValue.MENU2.Remove(this);
                    }
                    this._MENU1.Entity = value;
                    if ((value != null))
                    {
                        // Add fires attach_MENU2, which assigns MENU1 = value again; since _MENU1
                        // already holds value, the nested call is a no-op.
                        value.MENU2.Add(this);
                        // The field is written directly, bypassing the ID_MENU_PADRE setter, which
                        // would throw now that _MENU1 has an assigned value. Example: assigning a
                        // parent whose ID_MENU is 7 sets ID_MENU_PADRE to 7; assigning null sets
                        // it to null.
                        this._ID_MENU_PADRE = value.ID_MENU;
                    }
                    else
                    {
                        this._ID_MENU_PADRE = default(Nullable<int>);
                    }
                    this.SendPropertyChanged("MENU1");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;



        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // The handler is invoked only when at least one listener is subscribed; with none,
                // no event is raised.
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
        /// Called by _MENU2 when a child is added; setting the child's MENU1 links it back and
        /// copies this ID_MENU into the child's ID_MENU_PADRE.
        /// </summary>
        private void attach_MENU2(MENU entity)
        {
            this.SendPropertyChanging();
            entity.MENU1 = this;
        }

        private void detach_MENU2(MENU entity)
        {
            this.SendPropertyChanging();
            entity.MENU1 = null;
        }

        private void attach_MENU_IDIOMA(MENU_IDIOMA entity)
        {
            this.SendPropertyChanging();
            entity.MENU = this;
        }

        private void detach_MENU_IDIOMA(MENU_IDIOMA entity)
        {
            this.SendPropertyChanging();
            entity.MENU = null;
        }

        private void attach_MENU_PANTALLA(MENU_PANTALLA entity)
        {
            this.SendPropertyChanging();
            entity.MENU = this;
        }

        private void detach_MENU_PANTALLA(MENU_PANTALLA entity)
        {
            this.SendPropertyChanging();
            entity.MENU = null;
        }

        void Initialize()
        {
            // Builds the three child collections wired to their attach/detach callbacks and resets
            // the parent reference. The constructor and OnDeserializing both depend on it, since
            // without it the collections would be null.
            this._MENU2 = new EntitySet<MENU>(new Action<MENU>(this.attach_MENU2), new Action<MENU>(this.detach_MENU2));
            this._MENU_IDIOMA = new EntitySet<MENU_IDIOMA>(new Action<MENU_IDIOMA>(this.attach_MENU_IDIOMA), new Action<MENU_IDIOMA>(this.detach_MENU_IDIOMA));
            this._MENU_PANTALLA = new EntitySet<MENU_PANTALLA>(new Action<MENU_PANTALLA>(this.attach_MENU_PANTALLA), new Action<MENU_PANTALLA>(this.detach_MENU_PANTALLA));
            this._MENU1 = default(EntityRef<MENU>);
        }

        [System.Runtime.Serialization.OnDeserializingAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            // DataContractSerializer does not run the constructor, so the collections and
            // references are rebuilt here before member values are read in.
            Initialize();
        }

        [System.Runtime.Serialization.OnSerializing()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // Turned on for the duration of serialization so the association getters hide
            // collections that are not loaded.
            this.serializing = true;
        }

        [System.Runtime.Serialization.OnSerializedAttribute()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnSerialized(System.Runtime.Serialization.StreamingContext context)
        {
            this.serializing = false;
        }
        public void Obtener(Int32 id)
        {

            try
            {
                // If no connection string named "conex" is configured, the indexer returns null
                // and ToString throws, which ends in the catch below like any other failure.
                String conexion = ConfigurationManager.ConnectionStrings["conex"].ToString();
                DataLinqDataContext bd = new DataLinqDataContext(conexion);
                // First throws InvalidOperationException when no row has this id, so an unknown id
                // surfaces as the wrapped exception from the catch.
                MENU registro = (from registros in bd.MENU where registros.ID_MENU == id select registros).First<MENU>();
                if (registro != null)
                {
                    // The row is loaded through a separate context, and
                    // Comun.RellenaPropiedadesObjeto receives it together with this instance as
                    // the object to fill.
                    Comun.RellenaPropiedadesObjeto(registro, this);
                }
                
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException; the message joins a resource
                // text with the name of the current method.
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        private void RellenaPropiedad(Object Valores, Object ObjetoRellenar)
        {
            System.Reflection.PropertyInfo[] propValores = Valores.GetType().GetProperties();
        }

        /// <summary>
        /// Returns the label text of one menu item in one language. When no translation row exists,
        /// the menu item's own TEXTO is returned. An unknown menu id throws, and that error is
        /// rethrown wrapped like every other failure.
        /// </summary>
        public static String ObtenerIdioma( Int32 idMenu, int idioma)
        {

            try
            {
                String conexion = ConfigurationManager.ConnectionStrings["conex"].ToString();
                DataLinqDataContext bd = new DataLinqDataContext(conexion);
                // ID_MENU and ID_IDIOMA together form the primary key of MENU_IDIOMA, so at most
                // one row matches, and FirstOrDefault gives null when the language has no
                // translation.
                MENU_IDIOMA registro = (from registros in bd.MENU_IDIOMA where registros.ID_MENU == idMenu && registros.ID_IDIOMA == idioma select registros).FirstOrDefault<MENU_IDIOMA>();
                if (registro == null)
                    return (from registros in bd.MENU where registros.ID_MENU == idMenu select registros).First<MENU>().TEXTO;
                return registro.TEXTO; 
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        public static List<MENU> Lista()
        {

            try
            {
                String conexion = ConfigurationManager.ConnectionStrings["conex"].ToString();
                DataLinqDataContext bd = new DataLinqDataContext(conexion);
                // ToList runs the query here, so the list is complete and ordered by ID_MENU when
                // it is returned.
                List<MENU> registro = (from registros in bd.MENU orderby registros.ID_MENU select registros).ToList<MENU>();
                return registro;
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }

        }

        public static IQueryable Listar()
        {

            try
            {
                String conexion = ConfigurationManager.ConnectionStrings["conex"].ToString();
                DataLinqDataContext bd = new DataLinqDataContext(conexion);
                // The query is not executed here; it runs when the caller enumerates it, through
                // the context created above, so errors raised at that point do not pass through
                // this catch.
                var registro = (from registros in bd.MENU orderby registros.ID_MENU select registros);
                return registro;
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }

        }


        public static List<MENU> ObtenerHijos(int idMenu)
        {

            try
            {
                String conexion = ConfigurationManager.ConnectionStrings["conex"].ToString();
                DataLinqDataContext bd = new DataLinqDataContext(conexion);
                // Rows whose ID_MENU_PADRE is null never equal idMenu, and an id without children
                // gives an empty list rather than an exception.
                List<MENU> registro = (from registros in bd.MENU where registros.ID_MENU_PADRE == idMenu  select registros).ToList<MENU>();
                return registro;
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }

        }



    }

}
