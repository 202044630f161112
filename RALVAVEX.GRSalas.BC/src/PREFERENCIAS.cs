/*
 * Maps one row of dbo.PREFERENCIAS, keyed by user email and holding that user's building, room,
 * time zone and language ids, and adds load, validate, save and delete operations over it. The
 * column properties and association properties keep the id fields and the related entities in
 * step, and they raise the change notifications the LINQ to SQL DataContext uses for tracking.
 * Obtener reads a row into this instance. Guardar runs Validar, then updates the existing row for
 * the email or inserts a new one, and Borrar deletes it. Guardar and Borrar each open a fresh
 * DataLinqDataContext from the "conex" connection string inside a TransactionScope and write an
 * action log entry with the SQL text captured from the context.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Runtime.Serialization;
using Avalora.ExceptionManagement;
using System.Text;
using System.Transactions;
using System.Configuration;
using Avalora.LOG;
namespace RALVAVEX.GRSalas.BC
{
	[Table(Name="dbo.PREFERENCIAS")]
    [DataContract]
	public class PREFERENCIAS : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared by every instance: PropertyChanging is always raised with this one argument
		/// object, whose property name is empty, so listeners learn that something is about to
		/// change but not what.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Primary key column: at most one preference row exists per email, which lets Guardar
		/// choose between update and insert by email alone.
		/// </summary>
		private string _EMAIL_USUARIO;
		
		private int _ID_EDIFICIO;
		
		private int _ID_SALA;
		
		private int _ID_TIME_ZONE;
		
		private int _ID_IDIOMA;
		
		/// <summary>
		/// Lazy references to the related rows; each is paired with the matching ID_ field, and the
		/// association setters below keep the two consistent.
		/// </summary>
		private EntityRef<EDIFICIO> _EDIFICIO;
		
		private EntityRef<IDIOMA> _IDIOMA;
		
		private EntityRef<SALA> _SALA;
		
		private EntityRef<TIME_ZONE> _TIME_ZONE;

    #region Constructores
		/// <summary>
		/// Leaves all four references unassigned, so the ID_ properties can be set freely until an
		/// association is loaded or assigned.
		/// </summary>
		public PREFERENCIAS()
		{
			this.Initialize();
		}
    #endregion
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EMAIL_USUARIO", DbType="NVarChar(150) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
        [DataMember(Order = 1)]
		public string EMAIL_USUARIO
		{
			get
			{
				return this._EMAIL_USUARIO;
			}
			set
			{
				// An unchanged value raises no events, so assigning the same email twice leaves
				// the change tracker untouched.
				if ((this._EMAIL_USUARIO != value))
				{
					this.SendPropertyChanging();
					this._EMAIL_USUARIO = value;
					this.SendPropertyChanged("EMAIL_USUARIO");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_EDIFICIO", DbType="Int NOT NULL")]
        [DataMember(Order = 2)]
		public int ID_EDIFICIO
		{
			get
			{
				return this._ID_EDIFICIO;
			}
			set
			{
				if ((this._ID_EDIFICIO != value))
				{
					// Once the EDIFICIO reference is loaded or assigned, the key can only change
					// through the EDIFICIO property; setting a different id here then throws
					// instead of letting the id and the referenced entity disagree. The same rule
					// holds for ID_SALA, ID_TIME_ZONE and ID_IDIOMA.
					if (this._EDIFICIO.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ID_EDIFICIO = value;
					this.SendPropertyChanged("ID_EDIFICIO");
				}
			}
		}

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ID_SALA", DbType = "Int NOT NULL")]
        [DataMember(Order = 3)]
        public int ID_SALA
        {
            get
            {
                return this._ID_SALA;
            }
            set
            {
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_TIME_ZONE", DbType="Int NOT NULL")]
        [DataMember(Order = 4)]
		public int ID_TIME_ZONE
		{
			get
			{
				return this._ID_TIME_ZONE;
			}
			set
			{
				if ((this._ID_TIME_ZONE != value))
				{
					if (this._TIME_ZONE.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ID_TIME_ZONE = value;
					this.SendPropertyChanged("ID_TIME_ZONE");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_IDIOMA", DbType="Int NOT NULL")]
        [DataMember(Order = 5)]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="EDIFICIO_PREFERENCIAS", Storage="_EDIFICIO", ThisKey="ID_EDIFICIO", OtherKey="ID_EDIFICIO", IsForeignKey=true)]
		public EDIFICIO EDIFICIO
		{
			get
			{
				return this._EDIFICIO.Entity;
			}
			set
			{
				EDIFICIO previousValue = this._EDIFICIO.Entity;
				// Runs when the entity differs, or when nothing has been loaded or assigned yet
				// even if the value matches; for a fresh object, EDIFICIO = null still takes this
				// path and sets ID_EDIFICIO to 0.
				if (((previousValue != value) 
							|| (this._EDIFICIO.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// Detaches from the old building's PREFERENCIAS collection first, clearing the
					// reference before the removal so this object already shows no building while
					// the old one is updated.
					if ((previousValue != null))
					{
						this._EDIFICIO.Entity = null;
						previousValue.PREFERENCIAS.Remove(this);
					}
					this._EDIFICIO.Entity = value;
					if ((value != null))
					{
						// Registers this row in the new building's collection and copies its key;
						// a building with ID_EDIFICIO 7 makes ID_EDIFICIO 7 here. IDIOMA, SALA and
						// TIME_ZONE follow the same steps.
						value.PREFERENCIAS.Add(this);
						this._ID_EDIFICIO = value.ID_EDIFICIO;
					}
					else
					{
						// With no building the key falls back to 0, which Validar rejects as not
						// greater than zero.
						this._ID_EDIFICIO = default(int);
					}
					this.SendPropertyChanged("EDIFICIO");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="IDIOMA_PREFERENCIAS", Storage="_IDIOMA", ThisKey="ID_IDIOMA", OtherKey="ID_IDIOMA", IsForeignKey=true)]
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
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._IDIOMA.Entity = null;
						previousValue.PREFERENCIAS.Remove(this);
					}
					this._IDIOMA.Entity = value;
					if ((value != null))
					{
						value.PREFERENCIAS.Add(this);
						this._ID_IDIOMA = value.ID_IDIOMA;
					}
					else
					{
						this._ID_IDIOMA = default(int);
					}
					this.SendPropertyChanged("IDIOMA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SALA_PREFERENCIAS", Storage="_SALA", ThisKey="ID_SALA", OtherKey="ID_SALA", IsForeignKey=true)]
		public SALA SALA
		{
			get
			{
				return this._SALA.Entity;
			}
			set
			{
				SALA previousValue = this._SALA.Entity;
				if (((previousValue != value) 
							|| (this._SALA.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._SALA.Entity = null;
						previousValue.PREFERENCIAS.Remove(this);
					}
					this._SALA.Entity = value;
					if ((value != null))
					{
						value.PREFERENCIAS.Add(this);
						this._ID_SALA = value.ID_SALA;
					}
					else
					{
						this._ID_SALA = default(int);
					}
					this.SendPropertyChanged("SALA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIME_ZONE_PREFERENCIAS", Storage="_TIME_ZONE", ThisKey="ID_TIME_ZONE", OtherKey="ID_TIME_ZONE", IsForeignKey=true)]
		public TIME_ZONE TIME_ZONE
		{
			get
			{
				return this._TIME_ZONE.Entity;
			}
			set
			{
				TIME_ZONE previousValue = this._TIME_ZONE.Entity;
				if (((previousValue != value) 
							|| (this._TIME_ZONE.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._TIME_ZONE.Entity = null;
						previousValue.PREFERENCIAS.Remove(this);
					}
					this._TIME_ZONE.Entity = value;
					if ((value != null))
					{
						value.PREFERENCIAS.Add(this);
						this._ID_TIME_ZONE = value.ID_TIME_ZONE;
					}
					else
					{
						this._ID_TIME_ZONE = default(int);
					}
					this.SendPropertyChanged("TIME_ZONE");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised by every setter above before the new value is stored, so a listener still sees
		/// the old state.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Unlike the changing event, a new argument object carrying the property name is built on
		/// each call.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Puts the four references back to their unassigned state; used by the default constructor
		/// and before deserialization.
		/// </summary>
		private void Initialize()
		{
			this._EDIFICIO = default(EntityRef<EDIFICIO>);
			this._IDIOMA = default(EntityRef<IDIOMA>);
			this._SALA = default(EntityRef<SALA>);
			this._TIME_ZONE = default(EntityRef<TIME_ZONE>);
		}

        #region Constructores

        
        /// <summary>
        /// The DataContract serializer calls this before filling members and runs no constructor,
        /// so the references start out as they would after the default constructor.
        /// </summary>
        [OnDeserializing]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Builds an instance and fills it at once from the database row for the email; if no row
        /// matches, the properties keep their defaults (null email, zero ids). Any failure surfaces
        /// as the wrapped exception from Obtener.
        /// </summary>
        public PREFERENCIAS(string emailUsuario)
        {
            Obtener(emailUsuario);
        }
        #endregion
        #region Metodos
        /// <summary>
        /// Opens its own DataLinqDataContext from the "conex" connection string and takes the first
        /// row whose EMAIL_USUARIO equals the argument; since the email is the key there is at most
        /// one. A found row and this instance are passed to Comun.RellenaPropiedadesObjeto; with no
        /// match this instance is left as it was.
        /// </summary>
        public void Obtener(string emailUsuario)
        {
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                PREFERENCIAS objeto = db.PREFERENCIAS.Where(registros => registros.EMAIL_USUARIO == emailUsuario).FirstOrDefault();

                if (objeto != null)
                {
                    Comun.RellenaPropiedadesObjeto(objeto, this);
                }
                
            }
            catch (Exception objException)
            {
                // Every failure, including a missing "conex" entry, is rethrown as a general
                // Exception whose message is the Err_Fallo_Metodo resource plus the method name,
                // here "Obtener", with the original kept as InnerException.
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", objException);
            }
        }

        /// <summary>
        /// Same lookup, but it uses the caller's context so the read can share its connection and
        /// change tracking; passing null falls back to a new context built as in the other
        /// overload.
        /// </summary>
        public void Obtener(string emailUsuario, DataLinqDataContext db)
        {
            try
            {

                if (db == null)
                {
                    db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                }

                PREFERENCIAS objeto = db.PREFERENCIAS.Where(registros => registros.EMAIL_USUARIO == emailUsuario).FirstOrDefault();

                if (objeto != null)
                {
                    Comun.RellenaPropiedadesObjeto(objeto, this);
                }


            }
            catch (Exception objException)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", objException);
            }
        }

        private void RellenaPropiedad(Object Valores, Object ObjetoRellenar)
        {
           PropertyInfo[] Props =  Valores.GetType().GetProperties();


            
        }

        #endregion

        #region Comprobación

        /// <summary>
        /// Checks the email and the four ids and collects one &lt;LI&gt; item per failed check
        /// inside a single &lt;UL&gt;, opened at the first failure. For example, ID_SALA 0 and
        /// ID_IDIOMA -1 with the rest valid give "&lt;UL&gt;&lt;LI&gt;" + Val_Sala +
        /// "&lt;/LI&gt;&lt;LI&gt;" + Val_Idioma + "&lt;/LI&gt;&lt;/UL&gt;". Any failure throws a
        /// BusinessException with that markup, so the method returns true or throws and never
        /// returns false.
        /// </summary>
        private bool Validar()
        {
            bool hayErrores = false;
            StringBuilder msg = new StringBuilder();

            // Null and empty both fail; an email of only spaces passes this check.
            if (String.IsNullOrEmpty(this.EMAIL_USUARIO))
            {
                if (hayErrores == false)
                {
                    hayErrores = true;
                    msg.Append("<UL>");
                }
                msg.Append("<LI>" + Resources.Resource.Val_Email + "</LI>");
            }

            // Ids must be positive; 0, the default left by a null association or an unset field,
            // fails.
            if (this.ID_EDIFICIO <= 0)
            {
                if (hayErrores == false)
                {
                    hayErrores = true;
                    msg.Append("<UL>");
                }
                msg.Append("<LI>" + Resources.Resource.Val_Edificio + "</LI>");
            }
            if (this.ID_SALA <= 0)
            {
                if (hayErrores == false)
                {
                    hayErrores = true;
                    msg.Append("<UL>");
                }
                msg.Append("<LI>" + Resources.Resource.Val_Sala + "</LI>");
            }
            if (this.ID_TIME_ZONE <= 0)
            {
                if (hayErrores == false)
                {
                    hayErrores = true;
                    msg.Append("<UL>");
                }
                msg.Append("<LI>" + Resources.Resource.Val_TimeZone + "</LI>");
            }
            if (this.ID_IDIOMA <= 0)
            {
                if (hayErrores == false)
                {
                    hayErrores = true;
                    msg.Append("<UL>");
                }
                msg.Append("<LI>" + Resources.Resource.Val_Idioma + "</LI>");
            }

            if (hayErrores)
                msg.Append("</UL>");

            if (hayErrores)
                throw new BusinessException(msg.ToString());

            return true;
        }

        #endregion

        #region Operaciones

        /// <summary>
        /// Da de alta o actualiza las preferencias del usuario con los datos ya poblados
        /// </summary>
        public void Guardar()
        {
            // Created before the try so the finally can dispose it; a scope disposed without
            // Complete rolls back the work done inside it.
            TransactionScope transaccionConfirmada = new TransactionScope();
            try
            {
                if (Validar())
                {
                    DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                    // The query runs again for Count and for each First below, and the context's
                    // identity tracking hands back the same tracked row each time, so all four
                    // assignments land on one object.
                    IQueryable<PREFERENCIAS> consulta = from registros in db.PREFERENCIAS
                                                                where registros.EMAIL_USUARIO == EMAIL_USUARIO
                                              select registros;

                    // A matching row is updated in place; otherwise a new row is inserted with the
                    // email and the four ids.
                    if (consulta.Count() > 0)
                    {
                        consulta.First().ID_EDIFICIO = ID_EDIFICIO;
                        consulta.First().ID_SALA = ID_SALA;
                        consulta.First().ID_TIME_ZONE = ID_TIME_ZONE;
                        consulta.First().ID_IDIOMA = ID_IDIOMA;

                        // The StringWriter captures the SQL the context sends, so the log entry
                        // below can record it.
                        System.IO.StringWriter objLog = new System.IO.StringWriter();

                        db.Log = objLog;

                        db.SubmitChanges();
                    }
                    else
                    {
                        // A fresh instance has no associations assigned, so its ID_ setters accept
                        // the values without the foreign-key exception.
                        PREFERENCIAS objeto = new PREFERENCIAS();
                        objeto.ID_EDIFICIO = ID_EDIFICIO;
                        objeto.EMAIL_USUARIO = EMAIL_USUARIO;
                        objeto.ID_SALA = ID_SALA;
                        objeto.ID_TIME_ZONE = ID_TIME_ZONE;
                        objeto.ID_IDIOMA = ID_IDIOMA;

                        db.PREFERENCIAS.InsertOnSubmit(objeto);

                        System.IO.StringWriter objLog = new System.IO.StringWriter();

                        db.Log = objLog;

                        db.SubmitChanges();
                    }

                    // Commits, disposes and then nulls the scope so the finally does not dispose
                    // it a second time; this runs only after SubmitChanges succeeded.
                    transaccionConfirmada.Complete();
                    transaccionConfirmada.Dispose();
                    transaccionConfirmada = null;

                    // Builds an action log entry from the AplicacionNombre app setting, this
                    // class's full name, "Guardar", the email of the USUARIO held in the web
                    // session under USUARIO_SESION, and the captured SQL. This runs after the
                    // commit, so a failure here is wrapped by the general catch while the saved
                    // data stays.
                    LogEntry log = new LogEntry(LogType.Action, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, db.Log.ToString());
                }
            }
            catch (System.Data.SqlClient.SqlException Err)
            {

                // SQL Server error numbers become BusinessExceptions with resource messages: 547
                // is a constraint conflict, 2627 a unique or primary key violation and 2601 a
                // duplicate key in a unique index. Other SQL errors are wrapped with the method
                // name and the server message.
                if (Err.Number == 547)
                {

                    throw new BusinessException(Resources.Resource.Err_547_Grabar);
                }
                if (Err.Number == 2627)
                {

                    throw new BusinessException(Resources.Resource.Err_2627);
                }
                if (Err.Number == 2601)
                {

                    throw new BusinessException(Resources.Resource.Err_2601_Mail);
                }

                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + Err.Message, Err);

            }
            catch (BusinessException Ex)
            {
                // Validar's BusinessException passes through as is rather than being wrapped by
                // the general catch below.
                throw Ex;
            }
            catch (Exception objException)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", objException);
            }
            finally
            {
                // Non-null only when the work did not reach Complete; disposing the scope then
                // rolls the transaction back.
                if (transaccionConfirmada != null)
                    transaccionConfirmada.Dispose();
            }
        }

        /// <summary>
        /// Deletes the row whose email matches this instance's EMAIL_USUARIO, using a new context
        /// and its own transaction scope. When no row matches, nothing is deleted, no log entry is
        /// written and the uncompleted scope is just disposed in the finally.
        /// </summary>
        public void Borrar()
        {
            TransactionScope transaccionConfirmada = new TransactionScope();
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                PREFERENCIAS objeto = db.PREFERENCIAS.Where(registros => registros.EMAIL_USUARIO == EMAIL_USUARIO).FirstOrDefault();

                if (objeto != null)
                {
                    System.IO.StringWriter objLog = new System.IO.StringWriter();

                    db.Log = objLog;

                    db.PREFERENCIAS.DeleteOnSubmit(objeto);
                    db.SubmitChanges();
                    transaccionConfirmada.Complete();
                    transaccionConfirmada.Dispose();
                    transaccionConfirmada = null;

                    LogEntry log = new LogEntry(LogType.Action, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, db.Log.ToString());

                }
            }
            catch (System.Data.SqlClient.SqlException Err)
            {

                // Here 547 reports a constraint conflict on delete and has its own resource
                // message; 2627 maps as in Guardar, and other SQL errors are wrapped.
                if (Err.Number == 547)
                {

                    throw new BusinessException(Resources.Resource.Err_547_Borrar);
                }
                if (Err.Number == 2627)
                {

                    throw new BusinessException(Resources.Resource.Err_2627);
                }
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + Err.Message, Err);

            }
            catch (BusinessException Ex)
            {
                throw Ex;
            }
            catch (Exception objException)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", objException);
            }
            finally
            {
                if (transaccionConfirmada != null)
                    transaccionConfirmada.Dispose();
            }

        }

        #endregion
    }
}
