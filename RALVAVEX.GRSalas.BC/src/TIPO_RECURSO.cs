/*
 * Maps the dbo.TIPO_RECURSO table as a LINQ to SQL entity that is also a data contract, and adds
 * methods that load, validate, save, delete and list these records. Scalar property setters raise
 * change notifications around partial hook calls. Four child collections are EntitySets whose
 * attach and detach callbacks keep each child's TIPO_RECURSO reference in step with this instance.
 * A serializing flag, set and cleared by the serialization callbacks, lets unloaded collections be
 * left out of the output. Each data method opens its own DataLinqDataContext from the "conex"
 * connection string, and Guardar and Borrar run their writes inside a TransactionScope.
 */
#pragma warning disable 1591

namespace RALVAVEX.GRSalas.BC
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Linq;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
    using System.Transactions;
    using System.Text;
    using System.IO;
    using System.Data.SqlClient;
    using Avalora.ExceptionManagement;
    using Avalora.LOG;
    using System.Configuration;
    using System.Web;
    using System.Linq.Dynamic.Core;
    using System.Runtime.Serialization;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TIPO_RECURSO")]
	[DataContract()]
	public partial class TIPO_RECURSO : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name is reused for every PropertyChanging
		/// event, so raising it allocates nothing and never names the property that is changing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Backing field of the identity primary key; AutoSync.OnInsert copies the
		/// database-generated value back into it after an insert is submitted.
		/// </summary>
		private int _ID_TIPO_RECURSO;
		
		private string _DESC_TIPO_RECURSO;
		
		private bool _BAJA;
		
		/// <summary>
		/// The four EntitySet fields are created in Initialize, never in their declarations, so the
		/// deserialization callback can rebuild them as well.
		/// </summary>
		private EntitySet<RESERVA_REPETICION_TIPO_RECURSO> _RESERVA_REPETICION_TIPO_RECURSO;
		
		private EntitySet<RESERVA_TIPO_RECURSO> _RESERVA_TIPO_RECURSO;
		
		private EntitySet<SALA_TIPO_RECURSO> _SALA_TIPO_RECURSO;
		
		private EntitySet<TIPO_RECURSO_IDIOMA> _TIPO_RECURSO_IDIOMA;

    #region Extensibility Method Definitions
    /// <summary>
    /// Partial hooks that do nothing unless another part of this partial class implements them;
    /// calls to unimplemented ones are removed at compile time.
    /// </summary>
    partial void OnCreated();
    partial void OnID_TIPO_RECURSOChanging(int value);
    partial void OnID_TIPO_RECURSOChanged();
    partial void OnDESC_TIPO_RECURSOChanging(string value);
    partial void OnDESC_TIPO_RECURSOChanged();
    partial void OnBAJAChanging(bool value);
    partial void OnBAJAChanged();
    #endregion

        //no serializamos si la asociación no viene informada
        bool serializing = false;

		/// <summary>
		/// All construction goes through Initialize so the child collections exist before any
		/// property is touched.
		/// </summary>
		public TIPO_RECURSO()
		{
			this.Initialize();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_TIPO_RECURSO", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		[DataMember(Order = 1)]
        public int ID_TIPO_RECURSO
		{
			get
			{
				return this._ID_TIPO_RECURSO;
			}
			set
			{
				// An assignment of the current value returns early, so no events fire and the
				// change tracker does not mark the entity as modified.
				if ((this._ID_TIPO_RECURSO != value))
				{
					this.OnID_TIPO_RECURSOChanging(value);
					// The changing notification must come before the field is written so a LINQ to
					// SQL change tracker subscribed to it can record the original value.
					this.SendPropertyChanging();
					this._ID_TIPO_RECURSO = value;
					this.SendPropertyChanged("ID_TIPO_RECURSO");
					this.OnID_TIPO_RECURSOChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DESC_TIPO_RECURSO", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
        [DataMember(Order = 2)]
        public string DESC_TIPO_RECURSO
		{
			get
			{
				return this._DESC_TIPO_RECURSO;
			}
			set
			{
				// Uses string value equality, so assigning an equal string held in another
				// instance does nothing.
				if ((this._DESC_TIPO_RECURSO != value))
				{
					this.OnDESC_TIPO_RECURSOChanging(value);
					this.SendPropertyChanging();
					this._DESC_TIPO_RECURSO = value;
					this.SendPropertyChanged("DESC_TIPO_RECURSO");
					this.OnDESC_TIPO_RECURSOChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BAJA", DbType="Bit NOT NULL")]
        [DataMember(Order = 3)]
        public bool BAJA
		{
			get
			{
				return this._BAJA;
			}
			set
			{
				if ((this._BAJA != value))
				{
					this.OnBAJAChanging(value);
					this.SendPropertyChanging();
					this._BAJA = value;
					this.SendPropertyChanged("BAJA");
					this.OnBAJAChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIPO_RECURSO_RESERVA_REPETICION_TIPO_RECURSO", Storage="_RESERVA_REPETICION_TIPO_RECURSO", ThisKey="ID_TIPO_RECURSO", OtherKey="ID_TIPO_RECURSO")]
        [DataMember(Order = 4, EmitDefaultValue = false)]
        public EntitySet<RESERVA_REPETICION_TIPO_RECURSO> RESERVA_REPETICION_TIPO_RECURSO
		{
			get
			{
                // While serializing, a collection never loaded or assigned is reported as null, so
                // it is not enumerated (which would start a deferred database load) and, with
                // EmitDefaultValue false, is left out of the output entirely.
                if (serializing && !_RESERVA_REPETICION_TIPO_RECURSO.HasLoadedOrAssignedValues) return null;
                return this._RESERVA_REPETICION_TIPO_RECURSO;
			}
			set
			{
                // Assign replaces the set's contents with the given items instead of replacing the
                // EntitySet object, so the attach and detach callbacks stay wired.
                this._RESERVA_REPETICION_TIPO_RECURSO.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIPO_RECURSO_RESERVA_TIPO_RECURSO", Storage="_RESERVA_TIPO_RECURSO", ThisKey="ID_TIPO_RECURSO", OtherKey="ID_TIPO_RECURSO")]
        [DataMember(Order = 5, EmitDefaultValue = false)]
        public EntitySet<RESERVA_TIPO_RECURSO> RESERVA_TIPO_RECURSO
		{
			get
			{
                // Same rule as the other associations: an unloaded set is hidden only during
                // serialization and returned normally otherwise.
                if (serializing && !_RESERVA_TIPO_RECURSO.HasLoadedOrAssignedValues) return null;
                return this._RESERVA_TIPO_RECURSO;
			}
			set
			{
                this._RESERVA_TIPO_RECURSO.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIPO_RECURSO_SALA_TIPO_RECURSO", Storage="_SALA_TIPO_RECURSO", ThisKey="ID_TIPO_RECURSO", OtherKey="ID_TIPO_RECURSO")]
        [DataMember(Order = 6, EmitDefaultValue = false)]
        public EntitySet<SALA_TIPO_RECURSO> SALA_TIPO_RECURSO
		{
			get
			{
                if (serializing && !_SALA_TIPO_RECURSO.HasLoadedOrAssignedValues) return null;
                return this._SALA_TIPO_RECURSO;
			}
			set
			{
                this._SALA_TIPO_RECURSO.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIPO_RECURSO_TIPO_RECURSO_IDIOMA", Storage="_TIPO_RECURSO_IDIOMA", ThisKey="ID_TIPO_RECURSO", OtherKey="ID_TIPO_RECURSO")]
        [DataMember(Order = 7, EmitDefaultValue = false)]
        public EntitySet<TIPO_RECURSO_IDIOMA> TIPO_RECURSO_IDIOMA
		{
			get
			{
                if (serializing && !_TIPO_RECURSO_IDIOMA.HasLoadedOrAssignedValues) return null;
                return this._TIPO_RECURSO_IDIOMA;
			}
			set
			{
                this._TIPO_RECURSO_IDIOMA.Assign(value);
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Checks for subscribers first; with none attached, changes are made silently.
		/// </summary>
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
				// Unlike the changing event, a new args object carrying the property name is built
				// for each notification.
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
        /// <summary>
        /// EntitySet calls this when a child is added, so the child's back reference points at this
        /// parent; a new child added in Guardar is inserted along with its parent this way.
        /// </summary>
        private void attach_RESERVA_REPETICION_TIPO_RECURSO(RESERVA_REPETICION_TIPO_RECURSO entity)
        {
            this.SendPropertyChanging();
            entity.TIPO_RECURSO = this;
        }
		
        /// <summary>
        /// Called when a child is removed from the set; clearing the back reference detaches it
        /// from this parent.
        /// </summary>
        private void detach_RESERVA_REPETICION_TIPO_RECURSO(RESERVA_REPETICION_TIPO_RECURSO entity)
        {
            this.SendPropertyChanging();
            entity.TIPO_RECURSO = null;
        }
		
        private void attach_RESERVA_TIPO_RECURSO(RESERVA_TIPO_RECURSO entity)
        {
            this.SendPropertyChanging();
            entity.TIPO_RECURSO = this;
        }
		
        private void detach_RESERVA_TIPO_RECURSO(RESERVA_TIPO_RECURSO entity)
        {
            this.SendPropertyChanging();
            entity.TIPO_RECURSO = null;
        }
		
        private void attach_SALA_TIPO_RECURSO(SALA_TIPO_RECURSO entity)
        {
            this.SendPropertyChanging();
            entity.TIPO_RECURSO = this;
        }
		
        private void detach_SALA_TIPO_RECURSO(SALA_TIPO_RECURSO entity)
        {
            this.SendPropertyChanging();
            entity.TIPO_RECURSO = null;
        }
		
        private void attach_TIPO_RECURSO_IDIOMA(TIPO_RECURSO_IDIOMA entity)
        {
            this.SendPropertyChanging();
            entity.TIPO_RECURSO = this;
        }
		
        private void detach_TIPO_RECURSO_IDIOMA(TIPO_RECURSO_IDIOMA entity)
        {
            this.SendPropertyChanging();
            entity.TIPO_RECURSO = null;
        }

        /// <summary>
        /// Shared by the default constructor and OnDeserializing; each EntitySet gets its add and
        /// remove callbacks here, and OnCreated runs last so an extension can rely on the
        /// collections existing.
        /// </summary>
        private void Initialize()
        {
            this._RESERVA_REPETICION_TIPO_RECURSO = new EntitySet<RESERVA_REPETICION_TIPO_RECURSO>(new Action<RESERVA_REPETICION_TIPO_RECURSO>(this.attach_RESERVA_REPETICION_TIPO_RECURSO), new Action<RESERVA_REPETICION_TIPO_RECURSO>(this.detach_RESERVA_REPETICION_TIPO_RECURSO));
            this._RESERVA_TIPO_RECURSO = new EntitySet<RESERVA_TIPO_RECURSO>(new Action<RESERVA_TIPO_RECURSO>(this.attach_RESERVA_TIPO_RECURSO), new Action<RESERVA_TIPO_RECURSO>(this.detach_RESERVA_TIPO_RECURSO));
            this._SALA_TIPO_RECURSO = new EntitySet<SALA_TIPO_RECURSO>(new Action<SALA_TIPO_RECURSO>(this.attach_SALA_TIPO_RECURSO), new Action<SALA_TIPO_RECURSO>(this.detach_SALA_TIPO_RECURSO));
            this._TIPO_RECURSO_IDIOMA = new EntitySet<TIPO_RECURSO_IDIOMA>(new Action<TIPO_RECURSO_IDIOMA>(this.attach_TIPO_RECURSO_IDIOMA), new Action<TIPO_RECURSO_IDIOMA>(this.detach_TIPO_RECURSO_IDIOMA));
            OnCreated();
        }

        [global::System.Runtime.Serialization.OnDeserializingAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            // The data contract serializer does not run constructors, so without this the
            // EntitySet fields would stay null and every association getter and setter would fail
            // on a deserialized object.
            Initialize();
        }

        [global::System.Runtime.Serialization.OnSerializing()]
        [global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void OnSerializing(StreamingContext context)
        {
            // Set before members are read so the association getters can hide collections that
            // were never loaded.
            serializing = true;
        }

        [global::System.Runtime.Serialization.OnSerialized()]
        [global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void OnSerialized(StreamingContext context)
        {
            // Cleared afterwards so normal code again gets the real, possibly lazily loaded,
            // collections.
            serializing = false;
        }

	
    #region Parte Personalizada TIPO_RECURSO



        
        #region Constructores
        /// <summary>
        /// Constructor que carga los datos desde base de datos a partir del id 
        /// </summary>
        /// <param name="id">Id del registro</param>
         public TIPO_RECURSO(int id) : this()
        {
            // Runs after this() has set up the collections. If no row has the id, the instance
            // keeps its default values and no error is raised.
            Obtener(id);
        }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Obtiene la clase desde base de datos a partir del código
        /// </summary>
        /// <param name="id">id</param>
        public void Obtener(int id)
        {
            try
            {
                // A new context is opened on each call and is not shared with the other methods,
                // so entities loaded here are tracked by a context that is then dropped.
                DataLinqDataContext dbGRSalas = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // FirstOrDefault returns null rather than throwing when no row matches; the
                // primary key allows at most one match.
                TIPO_RECURSO registro = dbGRSalas.TIPO_RECURSO.Where(registros => registros.ID_TIPO_RECURSO == id).FirstOrDefault();

                if (registro != null)
                {
                    // The loaded record and this instance are passed to
                    // Comun.RellenaPropiedadesObjeto, which receives the values from the record.
                    Comun.RellenaPropiedadesObjeto(registro, this);
                }
            }
            catch (Exception ErrorTecnico)
            {
                // Any failure is wrapped with the resource message plus the method name; the
                // original exception is kept as the inner exception.
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ErrorTecnico);
            }
        }

        private void RellenaPropiedad(Object Valores, Object ObjetoRellenar)
        {
            PropertyInfo[] pi;

            // Reads the public properties of Valores' runtime type into pi.
            pi = Valores.GetType().GetProperties();

        }

        /// <summary>
        /// Validación de los datos de la clase
        /// </summary>
        /// <returns></returns>
        public bool Validar()
        {
            bool hayError = false;
            StringBuilder sErrores = new StringBuilder();

            // Goes through the language rows held in memory; during serialization the getter could
            // return null, but Validar is not called then in the shown code.
            foreach (TIPO_RECURSO_IDIOMA unDescRecurso in TIPO_RECURSO_IDIOMA)
            {
                // Only an exact empty string counts as missing; a null description does not match
                // this test.
                if (unDescRecurso.DESC_TIPO_RECURSO == string.Empty)
                {
                    if (hayError == false)
                    {
                        hayError = true;
                        // The error text is built as an HTML list so a page can show it as is; the
                        // opening tag is added once, before the first item.
                        sErrores.Append("<UL>");

                    }
                    sErrores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_Descripciones + "</LI>");
                    // Stops at the first empty description, so the list holds at most one item
                    // however many languages are blank.
                    break;
                }

            }
            if (hayError == true)
                sErrores.Append("</UL>");

            if (hayError == true)
                throw new BusinessException(sErrores.ToString());

            return true;
        }

        /// <summary>
        /// Proceso de grabación
        /// </summary>
        public void Guardar()
        {
            // Created outside the try so the finally block can always dispose it; disposing
            // without Complete rolls back everything done in the scope.
            TransactionScope scope = new TransactionScope();

            try
            {
                //si las validaciones de datos son correctas, salta al try, si no lanza una excepción que deberá ser capturada en la página
                if (Validar())
                {
                    DataLinqDataContext dbGRSalas = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                    // Looks up the stored row with the same key to decide between update and
                    // insert; an unsaved object with ID 0 normally finds no row and goes to the
                    // insert branch.
                    IQueryable<TIPO_RECURSO> registrosTipoRecurso = dbGRSalas.TIPO_RECURSO.Where(registros => registros.ID_TIPO_RECURSO == this.ID_TIPO_RECURSO);

                    /*si existe, es una modificación*/
                    if (registrosTipoRecurso.Count() > 0)
                    {
                        // Each First() call runs the query again, but the context returns the same
                        // tracked entity both times, so both changes land on one object.
                        registrosTipoRecurso.First().DESC_TIPO_RECURSO = this.DESC_TIPO_RECURSO;                       
                        registrosTipoRecurso.First().BAJA = this.BAJA;


                        /*se borran primero todos los registros de la tabla TIPO_RECURSO_IDIOMA con ID_TIPO_RECURSO*/
                        IQueryable<TIPO_RECURSO_IDIOMA> registrosIdiomas = dbGRSalas.TIPO_RECURSO_IDIOMA.Where(registros => registros.ID_TIPO_RECURSO == this.ID_TIPO_RECURSO);
                        // Existing language rows are deleted and then rebuilt from this object's
                        // collection, so languages missing from the collection are removed when
                        // changes are submitted.
                        dbGRSalas.TIPO_RECURSO_IDIOMA.DeleteAllOnSubmit(registrosIdiomas);

                        /*se recorre el array de TIPO_RECURSO_IDIOMA para ir grabándolo*/
                        for (int i = 0; i <= this.TIPO_RECURSO_IDIOMA.Count - 1; i++)
                        {
                            TIPO_RECURSO_IDIOMA unRecursoIdioma = new TIPO_RECURSO_IDIOMA();
                            unRecursoIdioma.DESC_TIPO_RECURSO = this.TIPO_RECURSO_IDIOMA[i].DESC_TIPO_RECURSO;
                            // Each copied row keeps the parent key held by the in-memory child, so
                            // the children must already carry this record's ID.
                            unRecursoIdioma.ID_TIPO_RECURSO = this.TIPO_RECURSO_IDIOMA[i].ID_TIPO_RECURSO;                          
                            unRecursoIdioma.ID_IDIOMA = this.TIPO_RECURSO_IDIOMA[i].ID_IDIOMA;
                            dbGRSalas.TIPO_RECURSO_IDIOMA.InsertOnSubmit(unRecursoIdioma);
                        }     

                        StringWriter stringWriter = new StringWriter();
                        // Capturing the context log in a StringWriter records the SQL text that
                        // SubmitChanges produces.
                        dbGRSalas.Log = stringWriter;

                        // The queued deletes and inserts go to the database in one SubmitChanges
                        // call inside the ambient transaction.
                        dbGRSalas.SubmitChanges();
                    }
                    /*si no existe, es una alta*/
                    else
                    {
                        // A fresh entity is built so the insert is tracked by this context rather
                        // than by the object the caller holds.
                        TIPO_RECURSO registro = new TIPO_RECURSO();
                        registro.ID_TIPO_RECURSO = this.ID_TIPO_RECURSO;
                        registro.DESC_TIPO_RECURSO = this.DESC_TIPO_RECURSO;
                        registro.BAJA = BAJA;

                        /*se recorre el array de TIPO_RECURSO_IDIOMA para ir grabándolo*/
                        for (int i = 0; i <= this.TIPO_RECURSO_IDIOMA.Count - 1; i++)
                        {
                            TIPO_RECURSO_IDIOMA unRecursoIdioma = new TIPO_RECURSO_IDIOMA();
                            unRecursoIdioma.DESC_TIPO_RECURSO = this.TIPO_RECURSO_IDIOMA[i].DESC_TIPO_RECURSO;
                            unRecursoIdioma.ID_TIPO_RECURSO = this.TIPO_RECURSO_IDIOMA[i].ID_TIPO_RECURSO;                            
                            unRecursoIdioma.ID_IDIOMA = this.TIPO_RECURSO_IDIOMA[i].ID_IDIOMA;
                            // Adding through the EntitySet runs attach_TIPO_RECURSO_IDIOMA, which
                            // links each child to registro so the children are inserted with the
                            // parent on submit.
                            registro.TIPO_RECURSO_IDIOMA.Add(unRecursoIdioma);
                        }


                        // Only the parent is queued explicitly; its linked children are picked up
                        // from the association.
                        dbGRSalas.TIPO_RECURSO.InsertOnSubmit(registro);

                        StringWriter stringWriter = new StringWriter();
                        dbGRSalas.Log = stringWriter;

                        dbGRSalas.SubmitChanges();
                    }

                    // Complete marks the transaction to commit; setting scope to null afterwards
                    // stops the finally block from disposing it a second time.
                    scope.Complete();
                    scope.Dispose();
                    scope = null;

                }
            }
            catch (SqlException exc)
            {
                // SQL Server error 547 is a constraint conflict, mapped here to a business message
                // about saving.
                if (exc.Number == 547)
                {
                    throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_547_Grabar);
                }
                else
                    if (exc.Number == 2627)
                    {
                        throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_2627);
                    }
                else
                        if (exc.Number == 2601)
                        {
                            throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_2601_Mail);
                        }
                    else
                        throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". " + exc.Message, exc);
            }
            catch (BusinessException exc)
            {
                // Business errors, including the one from Validar, are rethrown without wrapping
                // so the page receives the message as built.
                throw exc;
            }
            catch (Exception ErrorTecnico)
            {
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ErrorTecnico);
            }
            finally 
            {
                // Runs on every exit; when Complete was never reached, this disposal rolls the
                // transaction back.
                if (scope != null) scope.Dispose();
            }
        }

        /// <summary>
        /// Comprueba si existe una relación con los recursos
        /// </summary>
        /// <returns></returns>
        /// 
        public bool ExisteRelacion()
        {
            try
            {
                DataLinqDataContext dbGRSalas = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());




                // Counts links in RESERVA_TIPO_RECURSO for this record whose reservation has
                // FECHA_FIN at or before the current local time; any such row gives true.
                if (dbGRSalas.RESERVA_TIPO_RECURSO.Where(registros => registros.ID_TIPO_RECURSO == this.ID_TIPO_RECURSO && registros.RESERVA.FECHA_FIN <= DateTime.Now).Count() > 0) return true;

                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Borrado físico del registro. (Y borrado también en la tabla TIPO_RECURSO_IDIOMA)
        /// </summary>
        /// <returns></returns>
        /// 
        public void Borrar()
        {
            // The scope and context are created before the try so the 547 handler can dispose and
            // replace both.
            TransactionScope scope = new TransactionScope();
            DataLinqDataContext dbGRSalas = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());


            try
            {
                //borramos primero los datos de la tabla TIPO_RECURSO_IDIOMA
            
                IQueryable<TIPO_RECURSO_IDIOMA> registrosIdiomas = dbGRSalas.TIPO_RECURSO_IDIOMA.Where(registros => registros.ID_TIPO_RECURSO == this.ID_TIPO_RECURSO);
                // The language deletes are only queued; they reach the database together with the
                // parent delete in the single SubmitChanges below.
                dbGRSalas.TIPO_RECURSO_IDIOMA.DeleteAllOnSubmit(registrosIdiomas);              

                TIPO_RECURSO registro = dbGRSalas.TIPO_RECURSO.Where(registros => registros.ID_TIPO_RECURSO == this.ID_TIPO_RECURSO).FirstOrDefault();

                // When the record is not found nothing is submitted and the scope is never
                // completed, so the queued deletes are dropped on disposal.
                if (registro != null)
                {
                    StringWriter stringWriter = new StringWriter();
                    dbGRSalas.Log = stringWriter;
                    
                    // If other tables still reference this record, SubmitChanges raises error 547
                    // and the whole transaction is abandoned, language deletes included.
                    dbGRSalas.TIPO_RECURSO.DeleteOnSubmit(registro);

                    dbGRSalas.SubmitChanges();

                    scope.Complete();
                    scope.Dispose();
                    scope = null;

                    //Auditamos la operación
                    new LogEntry(LogType.Auditoria, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, dbGRSalas.Log.ToString());
                }
            }
            catch (SqlException exc)
            {
                //Si da una excepción de "Conflicted with column reference"...
                if (exc.Number == 547)
                {
                    // The failed context and scope are thrown away and new ones opened, because
                    // the failed transaction cannot be reused and the old context still holds the
                    // rejected deletes.
                    dbGRSalas.Dispose();
                    scope.Dispose();
                    scope = new TransactionScope();
                    dbGRSalas = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                    //...marcamos el registro como de baja
                    TIPO_RECURSO registro = dbGRSalas.TIPO_RECURSO.Where(registros => registros.ID_TIPO_RECURSO == this.ID_TIPO_RECURSO).FirstOrDefault();

                    if (registro != null)
                    {
                        // Instead of the physical delete, the record is marked with BAJA = true;
                        // its language rows are kept because their deletes went with the
                        // rolled-back transaction.
                        registro.BAJA = true;
                        StringWriter stringWriter = new StringWriter();
                        dbGRSalas.Log = stringWriter;
                        // An exception raised inside this catch block is not handled by the
                        // sibling catch clauses; it leaves the method after the finally block
                        // disposes the scope.
                        dbGRSalas.SubmitChanges();

                        scope.Complete();
                        scope.Dispose();
                        scope = null;

                        //Auditamos la operación
                        new LogEntry(LogType.Auditoria, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, dbGRSalas.Log.ToString());
                    }
                }
                else
                    if (exc.Number == 2627)
                    {
                        // A duplicate-key error during delete becomes a business message; the
                        // fallback that marks the record as BAJA applies only to 547.
                        throw new BusinessException(RALVAVEX.GRSalas.BC.Resources.Resource.Err_2627);
                    }
                    else
                        throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". " + exc.Message, exc);
            }
            catch (BusinessException exc)
            {
                throw exc;
            }
            catch (Exception ErrorTecnico)
            {
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ErrorTecnico);
            }
            finally
            {
                if (scope != null) scope.Dispose();
            }
        }
        #endregion
        #region Métodos Estáticos

        /// <summary>
        /// Obtiene la lista completa ordenada por descripción
        /// </summary>
        public static List<TIPO_RECURSO> Lista()
        {
            try
            {
                DataLinqDataContext dbGRSalas = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // Materialized with ToList before returning, so the query runs here and any
                // database error is wrapped by this catch.
                return dbGRSalas.TIPO_RECURSO.OrderBy(registros => registros.DESC_TIPO_RECURSO).ToList();
            }
            catch (Exception ErrorTecnico)
            {
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ErrorTecnico);
            }
        }

        /// <summary>
        /// Obtiene la lista
        /// </summary>
        /// <returns></returns>
        public static System.Linq.IQueryable Listar()
        {
            try
            {
                DataLinqDataContext dbGRSalas = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // The query is returned without being run; it executes when the caller enumerates
                // it, after this method and its catch have been left, so errors at that point are
                // not wrapped.
                var consulta = from registros in dbGRSalas.TIPO_RECURSO.OrderBy(registros => registros.DESC_TIPO_RECURSO)
                               select new { Codigo = registros.ID_TIPO_RECURSO, Descripcion = registros.DESC_TIPO_RECURSO, Baja = registros.BAJA };

                return consulta;
            }
            catch (Exception ex)
            {
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Obtiene la lista filtrada por unos valores
        /// </summary>
        /// <returns></returns>
        public static System.Linq.IQueryable Listar(string filtroDescripcion, bool filtroBaja)
        {
            try
            {
                DataLinqDataContext dbGRSalas = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // An empty filtroDescripcion matches every row; otherwise Contains becomes a SQL
                // LIKE substring match. Rows are kept when BAJA equals filtroBaja. Results are
                // sorted by description.
                var consulta = from registros in dbGRSalas.TIPO_RECURSO.Where(registros => (filtroDescripcion == String.Empty || registros.DESC_TIPO_RECURSO.Contains(filtroDescripcion))
                                                  && ((filtroBaja == null) || (registros.BAJA == filtroBaja))).OrderBy(registros=>registros.DESC_TIPO_RECURSO)
                               select new { Codigo = registros.ID_TIPO_RECURSO, Descripcion = registros.DESC_TIPO_RECURSO, Baja = registros.BAJA };

                return consulta;
            }
            catch (Exception ex)
            {
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Obtiene la lista filtrada por unos valores.
        /// </summary>
        /// <returns></returns>
        public static List<TIPO_RECURSO> ListarTipoRecurso(string filtroDescripcion, bool filtroBaja)
        {
            try
            {
                DataLinqDataContext dbGRSalas = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // Applies the same description and BAJA filters as Listar but returns full
                // entities in a list without any ordering; the query runs before the method
                // returns.
                return dbGRSalas.TIPO_RECURSO.Where(registros => (filtroDescripcion == String.Empty || registros.DESC_TIPO_RECURSO.Contains(filtroDescripcion))
                                                  && ((filtroBaja == null) || (registros.BAJA == filtroBaja))).ToList();                
            }
            catch (Exception ex)
            {
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Obtiene la lista filtrada por unos valores y ordenada por una columna
        /// </summary>
        /// <returns></returns>
        public static System.Linq.IQueryable Listar(string filtroDescripcion, bool filtroBaja, string ordenadoPor)
        {
            try
            {
                DataLinqDataContext dbGRSalas = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // Builds the filter as an unexecuted IQueryable, so filtering, projection and
                // ordering are sent to SQL as a single query.
                IQueryable<TIPO_RECURSO> registrosFiltrados = dbGRSalas.TIPO_RECURSO.Where(registros => (filtroDescripcion == String.Empty || registros.DESC_TIPO_RECURSO.Contains(filtroDescripcion))
                                                  && ((filtroBaja == null) || (registros.BAJA == filtroBaja)));

                // The projection is done before ordering, so ordenadoPor must name the projected
                // members Codigo, Descripcion or Baja, not the table columns.
                var consulta = from d in registrosFiltrados
                               select new { Codigo = d.ID_TIPO_RECURSO, Descripcion = d.DESC_TIPO_RECURSO, Baja = d.BAJA };
                //transformamos la consulta para poder ordenarla de forma dinámica según los parámetros pasados
                return consulta.OrderBy(ordenadoPor, new object[] { "Codigo,Descripcion" });
            }
            catch (Exception ex)
            {
                throw new Exception(RALVAVEX.GRSalas.BC.Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }



        #endregion

#endregion // Parte Personalizada TIPO_RECURSO

    }
}
#pragma warning restore 1591
