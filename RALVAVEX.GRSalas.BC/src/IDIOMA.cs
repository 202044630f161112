/*
 * Maps the dbo.IDIOMA table to an entity for LINQ to SQL and data-contract serialization, and adds
 * helpers that read the table. Column setters raise PropertyChanging before and PropertyChanged
 * after each real change, so a DataContext can track edits. The three child EntitySets call attach
 * and detach handlers that keep each child's IDIOMA back-reference in step with the set. A
 * serializing flag, set and cleared by the serialization callbacks, makes unloaded child sets read
 * as null so they are left out of the output. Each query helper opens its own DataContext from the
 * "conex" connection string and rethrows failures wrapped with the method name.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization;
using RALVAVEX.GRSalas.BC.Resources;

namespace RALVAVEX.GRSalas.BC
{
	[DataContract()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.IDIOMA")]
	public class IDIOMA : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name is passed on every PropertyChanging
		/// event, so no allocation happens per change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID_IDIOMA;
		
		private string _DESC_IDIOMA;
		
		private string _CULTURA;
		
		private string _LOGO;
		
		private EntitySet<MENU_IDIOMA> _MENU_IDIOMA;
		
		private EntitySet<PREFERENCIAS> _PREFERENCIAS;
		
		private EntitySet<TIPO_RECURSO_IDIOMA> _TIPO_RECURSO_IDIOMA;

        /// <summary>
        /// True only between OnSerializing and OnSerialized; the child collection getters read it
        /// to hide sets that were never loaded.
        /// </summary>
        private bool serializing;

        public IDIOMA()
		{
			// Builds the three EntitySets with their attach and detach handlers; without this the
			// collection getters and setters would hit null fields.
			this.Initialize();
		}
		
		/// <summary>
		/// The key is not marked as database-generated, so the caller must set ID_IDIOMA before
		/// inserting a new row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_IDIOMA", DbType="Int NOT NULL", IsPrimaryKey=true)]
		[DataMember(Order = 1)]
		public int ID_IDIOMA
		{
			get
			{
				return this._ID_IDIOMA;
			}
			set
			{
				// Assigning the value already held raises no events, so the change tracker sees no
				// edit.
				if ((this._ID_IDIOMA != value))
				{
					this.SendPropertyChanging();
					this._ID_IDIOMA = value;
					this.SendPropertyChanged("ID_IDIOMA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DESC_IDIOMA", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
		[DataMember(Order = 2)]
		public string DESC_IDIOMA
		{
			get
			{
				return this._DESC_IDIOMA;
			}
			set
			{
				// For strings, != compares contents, so assigning an equal but distinct string
				// raises no events.
				if ((this._DESC_IDIOMA != value))
				{
					this.SendPropertyChanging();
					this._DESC_IDIOMA = value;
					this.SendPropertyChanged("DESC_IDIOMA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CULTURA", DbType="NVarChar(50)")]
		[DataMember(Order = 3)]
		public string CULTURA
		{
			get
			{
				return this._CULTURA;
			}
			set
			{
				if ((this._CULTURA != value))
				{
					this.SendPropertyChanging();
					this._CULTURA = value;
					this.SendPropertyChanged("CULTURA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LOGO", DbType="NVarChar(255)")]
		[DataMember(Order = 4)]
		public string LOGO
		{
			get
			{
				return this._LOGO;
			}
			set
			{
				if ((this._LOGO != value))
				{
					this.SendPropertyChanging();
					this._LOGO = value;
					this.SendPropertyChanged("LOGO");
				}
			}
		}
		
		/// <summary>
		/// Links this row's ID_IDIOMA to the ID_IDIOMA column of MENU_IDIOMA rows, one language to
		/// many menu entries.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="IDIOMA_MENU_IDIOMA", Storage="_MENU_IDIOMA", ThisKey="ID_IDIOMA", OtherKey="ID_IDIOMA")]
		[DataMember(Order = 5, EmitDefaultValue = false)]
		public EntitySet<MENU_IDIOMA> MENU_IDIOMA
		{
			get
			{
                // While serializing, a set that was neither loaded nor assigned returns null; with
                // EmitDefaultValue false the serializer then omits it instead of reading the set
                // and triggering a deferred load.
                if (serializing && !this._MENU_IDIOMA.HasLoadedOrAssignedValues)
                {
                    return null;
                }
                return this._MENU_IDIOMA;
			}
			set
			{
				// Assign replaces the contents of the existing EntitySet rather than the field
				// itself, so the attach and detach handlers still run for the items.
				this._MENU_IDIOMA.Assign(value);
			}
		}
		
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="IDIOMA_PREFERENCIAS", Storage="_PREFERENCIAS", ThisKey="ID_IDIOMA", OtherKey="ID_IDIOMA")]
		[DataMember(Order = 6, EmitDefaultValue = false)]
		public EntitySet<PREFERENCIAS> PREFERENCIAS
		{
			get
			{
                if (serializing && !this._PREFERENCIAS.HasLoadedOrAssignedValues)
                {
                    return null;
                }
                return this._PREFERENCIAS;
			}
			set
			{
				this._PREFERENCIAS.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="IDIOMA_TIPO_RECURSO_IDIOMA", Storage="_TIPO_RECURSO_IDIOMA", ThisKey="ID_IDIOMA", OtherKey="ID_IDIOMA")]
		[DataMember(Order = 7, EmitDefaultValue = false)]
		public EntitySet<TIPO_RECURSO_IDIOMA> TIPO_RECURSO_IDIOMA
		{
			get
			{
                if (serializing && !this._TIPO_RECURSO_IDIOMA.HasLoadedOrAssignedValues)
                {
                    return null;
                }
                return this._TIPO_RECURSO_IDIOMA;
            }
			set
			{
				this._TIPO_RECURSO_IDIOMA.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            // Copying to a handler is skipped here; the event is checked for null so raising it
            // with no subscribers does nothing.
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
        /// Called by the EntitySet when a menu entry is added; it signals a change on this entity
        /// first and then points the child's IDIOMA at this language.
        /// </summary>
        private void attach_MENU_IDIOMA(MENU_IDIOMA entity)
		{
			this.SendPropertyChanging();
			entity.IDIOMA = this;
		}
		
		/// <summary>
		/// Called when a menu entry is removed from the set; clearing the child's IDIOMA keeps both
		/// sides of the relation consistent.
		/// </summary>
		private void detach_MENU_IDIOMA(MENU_IDIOMA entity)
		{
			this.SendPropertyChanging();
			entity.IDIOMA = null;
		}
		
		private void attach_PREFERENCIAS(PREFERENCIAS entity)
		{
			this.SendPropertyChanging();
			entity.IDIOMA = this;
		}
		
		private void detach_PREFERENCIAS(PREFERENCIAS entity)
		{
			this.SendPropertyChanging();
			entity.IDIOMA = null;
		}
		
		private void attach_TIPO_RECURSO_IDIOMA(TIPO_RECURSO_IDIOMA entity)
		{
			this.SendPropertyChanging();
			entity.IDIOMA = this;
		}
		
		private void detach_TIPO_RECURSO_IDIOMA(TIPO_RECURSO_IDIOMA entity)
		{
			this.SendPropertyChanging();
			entity.IDIOMA = null;
		}

        private void Initialize()
        {
            // Each EntitySet receives the matching attach and detach handlers, so adding to or
            // removing from a set updates the child's back-reference.
            this._MENU_IDIOMA = new EntitySet<MENU_IDIOMA>(new Action<MENU_IDIOMA>(this.attach_MENU_IDIOMA), new Action<MENU_IDIOMA>(this.detach_MENU_IDIOMA));
            this._PREFERENCIAS = new EntitySet<PREFERENCIAS>(new Action<PREFERENCIAS>(this.attach_PREFERENCIAS), new Action<PREFERENCIAS>(this.detach_PREFERENCIAS));
            this._TIPO_RECURSO_IDIOMA = new EntitySet<TIPO_RECURSO_IDIOMA>(new Action<TIPO_RECURSO_IDIOMA>(this.attach_TIPO_RECURSO_IDIOMA), new Action<TIPO_RECURSO_IDIOMA>(this.detach_TIPO_RECURSO_IDIOMA));
        }

        [System.Runtime.Serialization.OnDeserializing]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so the EntitySet fields would be
            // null after deserialization without this call.
            Initialize();
        }
        
        [System.Runtime.Serialization.OnSerializing]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // Turns on the null-for-unloaded behaviour of the three collection getters for the
            // length of one serialization pass.
            this.serializing = true;
        }
        
        [System.Runtime.Serialization.OnSerialized]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnSerialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Restores normal getter behaviour once the object has been written.
            this.serializing = false;
        }


        /// <summary>
        /// These constructors run Initialize through the default constructor, then copy the
        /// matching row, if any.
        /// </summary>
        public IDIOMA(int id) : this()
        {
            // Runs after the default constructor, so the EntitySets already exist; if no row has
            // this id the instance keeps its default values.
            Obtener(id);
        }

        public IDIOMA(string cultura) : this()
        {
            Obtener(cultura);
        }

        public void Obtener(int id)
        {
            try
            {
                // A new DataContext is built from the "conex" connection string on each call; if
                // that entry is absent, the resulting exception is caught below and wrapped.
                DataLinqDataContext contexto = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                
                // FirstOrDefault yields null when no row matches; at most one row can match, since
                // ID_IDIOMA is the primary key.
                IDIOMA resultado = contexto.IDIOMA.Where(registros => registros.ID_IDIOMA == id).FirstOrDefault();
                if (resultado != null)
                {
                    // The loaded row and this instance are handed to
                    // Comun.RellenaPropiedadesObjeto, so this object, not the row from the
                    // context, is what the caller keeps.
                    Comun.RellenaPropiedadesObjeto(resultado, this);
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException; GetCurrentMethod().Name yields
                // "Obtener", so the message shows the resource text followed by that name.
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        public void Obtener(string cultura)
        {
            try
            {
                DataLinqDataContext contexto = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                // CULTURA is not a key, so several rows may match; FirstOrDefault takes the first
                // one the database returns, and a null cultura matches no row because equality
                // with null is not translated to IS NULL.
                IDIOMA resultado = contexto.IDIOMA.Where(registros => registros.CULTURA == cultura).FirstOrDefault();
               
                if (resultado != null)
                {
                    Comun.RellenaPropiedadesObjeto(resultado, this);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        void RellenaPropiedad(Object Valores, Object ObjetoRellenar)
        {
            Type tipo = Valores.GetType();
            System.Reflection.PropertyInfo[] campos = tipo.GetProperties();

        }

        /// <summary>
        /// LISTA IDIOMAS - NO TIENE FILTRO DE VIGENCIA
        /// </summary>
        /// <returns>Lista de idiomas ordenada por descripcion</returns>
        public static System.Collections.Generic.List<IDIOMA> Lista()
        {
            try
            {
                DataLinqDataContext contexto = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                // ToList runs the query here, returning every row sorted by DESC_IDIOMA; an empty
                // table gives an empty list.
                return contexto.IDIOMA.OrderBy(registros => registros.DESC_IDIOMA).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }


        /// <summary>
        /// LISTA IDIOMAS - OBETIENE EL CODIGO Y DESCRIPCION 
        /// </summary>
        /// <returns>Variable IQueryable con el resultado para utilizar como origen de datos en listas, buscar, autocompletar</returns>
        public static IQueryable Listar()
        {
            try
            {
                // The query is only built here and runs when the caller enumerates it, so each
                // item carries just Codigo and Descripcion.
                var idiomas = from registros in (new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).IDIOMA).OrderBy(registros => registros.DESC_IDIOMA)
                              select new
                              {
                                  Codigo = registros.ID_IDIOMA, 
                                  Descripcion = registros.DESC_IDIOMA
                              };
               
                // Because execution is deferred, database errors raised while enumerating occur in
                // the caller, outside this try block.
                return idiomas;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        public static System.Collections.Generic.List<IDIOMA> Listar(string cultura)
        {
            try
            {
                DataLinqDataContext contexto = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                // Returns all rows with the given culture, sorted by description; no match gives
                // an empty list.
                return contexto.IDIOMA.OrderBy(registros => registros.DESC_IDIOMA).Where(registros => registros.CULTURA == cultura).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        public static System.Collections.Generic.List<IDIOMA> ListaByID()
        {
            try
            {
                DataLinqDataContext contexto = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                // Same rows as Lista, but sorted by primary key instead of description.
                return contexto.IDIOMA.OrderBy(registros => registros.ID_IDIOMA).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

    }
}
