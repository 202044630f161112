/*
 * Maps the dbo.USUARIO table for LINQ to SQL and adds data-access methods to the same class. The
 * instance constructors load a row by id or email into the new object. Guardar inserts or updates
 * inside a TransactionScope, and Borrar deletes inside one. The static methods build filtered,
 * sorted lists or projections. Each method opens its own DataLinqDataContext from the "conex"
 * connection string. Property setters raise the change events that LINQ to SQL uses to track
 * edits. Database errors are rethrown with a resource message and the method name; known SQL
 * Server error numbers become BusinessException.
 */
using System;
using System.Windows;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Web;
using System.Data.SqlClient;

using System.Reflection;
using Avalora.ExceptionManagement;
using static RALVAVEX.GRSalas.BC.Resources.Resource;
using Avalora.LOG;
using System.Configuration;
using System.Runtime.Serialization;
using System.Transactions;


namespace RALVAVEX.GRSalas.BC
{
    [Table(Name = "dbo.USUARIO")]
    [DataContract]
    public class USUARIO : INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region Propiedades
        /// <summary>
        /// Backing fields named in each Column's Storage. LINQ to SQL reads and writes these
        /// directly when it loads rows, so loading bypasses the setters and raises no change
        /// events.
        /// </summary>
        private int _ID_USUARIO;
        private string _NOMBRE;
        private string _APELLIDO1;
        private string _APELLIDO2;
        private string _EMAIL;
        private string _OBSERVACIONES;
        private bool _ACTIVO;

        #endregion
        #region Constructor
        public USUARIO()
        {
            this.Initialize();
        }
        #endregion
        #region Propiedades
        /// <summary>
        /// IsDbGenerated with AutoSync.OnInsert means the database assigns this value and LINQ to
        /// SQL copies it back into the entity after an insert. Guardar relies on this to learn a
        /// new user's id.
        /// </summary>
        [Column(Storage = "_ID_USUARIO", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int ID_USUARIO
        {
            get
            {
                return this._ID_USUARIO;
            }
            set
            {
                // Events fire only when the value actually changes, changing before the assignment
                // and changed after. Assigning the same value is silent, so the tracking context
                // does not mark the row as modified. String properties compare by value, so an
                // equal string is also a no-op.
                if (this._ID_USUARIO != value)
                {
                    this.SendPropertyChanging();
                    this._ID_USUARIO = value;
                    this.SendPropertyChanged("ID_USUARIO");                    
                }
            }
        }

        /// <summary>
        /// NOT NULL and CanBeNull = false match Validar, which rejects a null or empty NOMBRE
        /// before saving. The 50-character limit is not checked in this class; only the database
        /// enforces it.
        /// </summary>
        [Column(Storage = "_NOMBRE", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        [DataMember(Order = 2)]
        public string NOMBRE
        {
            get
            {
                return this._NOMBRE;
            }
            set
            {
                if (this._NOMBRE != value)
                {
                    this.SendPropertyChanging();
                    this._NOMBRE = value;
                    this.SendPropertyChanged("NOMBRE");                    
                }
            }
        }

        [Column(Storage = "_APELLIDO1", DbType = "NVarChar(50)")]
        [DataMember(Order = 3)]
        public string APELLIDO1
        {
            get
            {
                return this._APELLIDO1;
            }
            set
            {
                if (this._APELLIDO1 != value)
                {
                    this.SendPropertyChanging();
                    this._APELLIDO1 = value;
                    this.SendPropertyChanged("APELLIDO1");                    
                }
            }
        }

        [Column(Storage = "_APELLIDO2", DbType = "NVarChar(50)")]
        [DataMember(Order = 4)]
        public string APELLIDO2
        {
            get
            {
                return this._APELLIDO2;
            }
            set
            {
                if (this._APELLIDO2 != value)
                {
                    this.SendPropertyChanging();
                    this._APELLIDO2 = value;
                    this.SendPropertyChanged("APELLIDO2");                    
                }
            }
        }

        /// <summary>
        /// EMAIL is the lookup key for Obtener(string) and ValidarUsuarioLogeo. Validar requires
        /// it, and Guardar turns SQL error 2601 (duplicate key in a unique index) into the
        /// Err_2601_Mail message.
        /// </summary>
        [Column(Storage = "_EMAIL", DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        [DataMember(Order = 5)]
        public string EMAIL
        {
            get
            {
                return this._EMAIL;
            }
            set
            {
                if (this._EMAIL != value)
                {
                    this.SendPropertyChanging();
                    this._EMAIL = value;
                    this.SendPropertyChanged("EMAIL");                    
                }
            }
        }

        [Column(Storage = "_OBSERVACIONES", DbType = "NVarChar(500)")]
        [DataMember(Order = 6)]
        public string OBSERVACIONES
        {
            get
            {
                return this._OBSERVACIONES;
            }
            set
            {
                if (this._OBSERVACIONES != value)
                {
                    this.SendPropertyChanging();
                    this._OBSERVACIONES = value;
                    this.SendPropertyChanged("OBSERVACIONES");
                }
            }
        }

        /// <summary>
        /// A new instance starts with ACTIVO false, because that is the default for bool. A user
        /// saved without setting it is therefore stored as inactive.
        /// </summary>
        [Column(Storage = "_ACTIVO", DbType = "Bit NOT NULL")]
        [DataMember(Order = 7)]
        public bool ACTIVO
        {
            get
            {
                return this._ACTIVO;
            }
            set
            {
                if (this._ACTIVO != value)
                {
                    this.SendPropertyChanging();
                    this._ACTIVO = value;
                    this.SendPropertyChanged("ACTIVO");                    
                }
            }
        }
        #endregion
        #region INotifyPropertyChanging Members
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Passes the shared emptyChangingEventArgs, so listeners get no property name. They only
        /// learn that some property is about to change.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }            
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Builds fresh event args carrying the property name, so listeners can tell which column
        /// changed.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region OnDeserializing
        /// <summary>
        /// Shared hook run by the parameterless constructor and by OnDeserializing. The
        /// data-contract serializer does not run constructors, so setup placed here also happens
        /// for deserialized copies.
        /// </summary>
        private void Initialize()
        {
        }

        [global::System.Runtime.Serialization.OnDeserializingAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            this.Initialize();
        }
        #endregion
        #region Sobrecargas de contructores
        /// <summary>
        /// Loads the row with this id into the new instance. If no row matches, every property
        /// keeps its default and ID_USUARIO stays 0, so a later Guardar takes the insert branch.
        /// </summary>
        public USUARIO(int id)
        {
            Obtener(id);
        }
        /// <summary>
        /// Loads by email instead. The same defaults apply when nothing matches.
        /// </summary>
        public USUARIO( string email)
        {
            Obtener(email);
        }
        #endregion
        #region Metodos


        /// <summary>
        /// Takes the first row whose ID_USUARIO matches and passes it to
        /// Comun.RellenaPropiedadesObjeto, with this instance as the target. A missing row is not
        /// an error; the object is simply left unchanged.
        /// </summary>
        public void Obtener(int IdUsuario)
        {
            try
            {
                DataLinqDataContext baseDatos = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                USUARIO usuario = (from registros in baseDatos.USUARIO where registros.ID_USUARIO == IdUsuario select registros).FirstOrDefault<USUARIO>();

                if (usuario != null)
                {
                    Comun.RellenaPropiedadesObjeto(usuario, this);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing "conex" connection string, is wrapped with
                // Err_Fallo_Metodo and the method name. The original exception is kept as the
                // inner exception.
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
            }
        }

        public void Obtener(string email)
        {
            try
            {
                DataLinqDataContext baseDatos = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // Several rows may share an email. FirstOrDefault takes whichever one the database
                // returns first, without any ordering.
                USUARIO usuario = (from registros in baseDatos.USUARIO where registros.EMAIL == email select registros).FirstOrDefault<USUARIO>();

                if (usuario != null)
                {
                    Comun.RellenaPropiedadesObjeto(usuario, this);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
            }
        }
        private void RellenaPropiedad(object Valores, object ObjetoRellenar)
        {
            System.Type TipoValores = Valores.GetType();

            System.Reflection.PropertyInfo[] propValores = TipoValores.GetProperties();

        }
        /// <summary>
        /// Checks only the two NOT NULL text columns and collects the failures as an HTML list. The
        /// &lt;UL&gt; opens on the first failure only. For example, with NOMBRE empty and EMAIL
        /// set, the message is "&lt;UL&gt;&lt;LI&gt;" + Val_Nombre + "&lt;/LI&gt;&lt;/UL&gt;". The
        /// method either throws BusinessException or returns true; it never returns false.
        /// Whitespace-only values pass.
        /// </summary>
        private Boolean Validar()
        {
            Boolean hayErrores = false;
            System.Text.StringBuilder stbLista = new System.Text.StringBuilder();

            if (String.IsNullOrEmpty(NOMBRE)) {
                if (!hayErrores)
                {
                    hayErrores = true;
                    stbLista.Append("<UL>");
                }
                stbLista.Append("<LI>" + Val_Nombre + "</LI>");
            }

            if (String.IsNullOrEmpty(EMAIL))
            {
                if (!hayErrores)
                {
                    hayErrores = true;
                    stbLista.Append("<UL>");
                }
                stbLista.Append("<LI>" + Val_Email + "</LI>");
            }
            if (hayErrores)
            {
                stbLista.Append("</UL>");
            }

            if (hayErrores)
            {
                throw new BusinessException(stbLista.ToString());
            }

            return true;
        }
        /// <summary>
        /// Saves this instance as an update when a row with its ID_USUARIO exists, otherwise as an
        /// insert. Validation, the database write and the commit all run inside one
        /// TransactionScope.
        /// </summary>
        public void Guardar()
        {
            // The scope is created before the try, so every exit path, including a validation
            // failure, reaches the finally. The finally disposes the scope without Complete, which
            // rolls back anything written.
            TransactionScope transa = new TransactionScope();
            try
            {
                if (Validar())
                {
                    DataLinqDataContext baseDatos = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                    // An instance whose id was never loaded has ID_USUARIO 0, finds no row here
                    // and goes to the insert branch.
                    IQueryable<USUARIO> q = from registros in baseDatos.USUARIO
                                            where registros.ID_USUARIO == ID_USUARIO
                                            select registros;

                    if (q.Count() > 0)
                    {
                        // Each First() runs the query again, but the context's identity tracking
                        // returns the same tracked entity each time. All these assignments
                        // therefore land on one object, and SubmitChanges writes only the columns
                        // that actually changed.
                        q.First().ID_USUARIO = ID_USUARIO;
                        q.First().NOMBRE = NOMBRE;
                        q.First().APELLIDO1  = APELLIDO1;
                        q.First().APELLIDO2 = APELLIDO2;
                        q.First().EMAIL  = EMAIL;
                        q.First().ACTIVO = ACTIVO;
                        q.First().OBSERVACIONES = OBSERVACIONES;

                        // The context's SQL log is captured in a StringWriter. Its text is later
                        // passed to LogEntry as the record of what was executed.
                        System.IO.TextWriter textWriter = new System.IO.StringWriter();
                        baseDatos.Log = textWriter;
                        baseDatos.SubmitChanges();

                    }
                    else
                    {
                        // A separate entity is inserted because this instance is not attached to
                        // the context. Copying ID_USUARIO has no effect on the key, since the
                        // database generates it.
                        USUARIO row = new USUARIO();
                        row.ID_USUARIO = ID_USUARIO;
                        row.NOMBRE = NOMBRE;
                        row.APELLIDO1 = APELLIDO1;
                        row.APELLIDO2 = APELLIDO2;
                        row.EMAIL = EMAIL;
                        row.ACTIVO = ACTIVO;
                        row.OBSERVACIONES = OBSERVACIONES;

                        baseDatos.USUARIO.InsertOnSubmit(row);

                        System.IO.TextWriter textWriter = new System.IO.StringWriter();
                        baseDatos.Log = textWriter;
                        baseDatos.SubmitChanges();
                        // After SubmitChanges, AutoSync has filled row.ID_USUARIO with the new
                        // identity value. Copying it back makes a second Guardar on this instance
                        // take the update branch.
                        ID_USUARIO = row.ID_USUARIO;
                    }

                    // Complete then Dispose commits the transaction. Setting transa to null stops
                    // the finally block from disposing it a second time.
                    transa.Complete();
                    transa.Dispose();
                    transa = null;
                    // Runs only after the commit. It reads the app setting AplicacionNombre and
                    // the email of the USUARIO stored in the web session under "USUARIO_SESION".
                    // Any exception here reaches the generic catch even though the data is already
                    // committed.
                    LogEntry log = new LogEntry(LogType.Informacion, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, baseDatos.Log.ToString());
                }
            }
            catch (SqlException ex)
            {
                // SQL Server error 547 is a constraint conflict, such as a foreign-key reference.
                // It becomes the save-specific business message.
                if (ex.Number == 547)
                {
                    throw new BusinessException(Err_547_Grabar);
                }
                // Error 2627 is a primary-key or unique-constraint violation.
                if (ex.Number == 2627)
                {
                    throw new BusinessException(Err_2627);
                }
                if (ex.Number == 2601)
                {
                    throw new BusinessException(Err_2601_Mail);
                }
                else
                {
                    throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". " + ex.Message, ex);
                }
            }
            catch (BusinessException ex)
            {
                // Rethrows validation and mapped errors unchanged, so the generic catch below does
                // not wrap them.
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
                // A non-null scope here means Complete was never reached. Disposing it rolls the
                // transaction back.
                if (transa != null)
                {
                    transa.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes the row whose ID_USUARIO equals this instance's id. If no such row exists,
        /// nothing is deleted, committed or logged, and the method returns normally.
        /// </summary>
        public void Borrar()
        {
            TransactionScope transa = new TransactionScope();
            // The context is created before the try. A failure while building it is not wrapped by
            // the catches below.
            DataLinqDataContext baseDatos = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
            try
            {
                USUARIO row = (from registros in baseDatos.USUARIO
                               where registros.ID_USUARIO == ID_USUARIO
                               select registros).FirstOrDefault<USUARIO>();

                if (row != null)
                {
                    System.IO.TextWriter textWriter = new System.IO.StringWriter();
                    baseDatos.Log = textWriter;
                    baseDatos.USUARIO.DeleteOnSubmit(row);
                    baseDatos.SubmitChanges();
                    // The commit happens only on the delete path. Otherwise the finally disposes
                    // an unused scope.
                    transa.Complete();
                    transa.Dispose();
                    transa = null;
                    LogEntry log = new LogEntry(LogType.Informacion, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, baseDatos.Log.ToString());
                }
            }
            catch (SqlException ex)
            {
                // Error 547 on delete means other rows still reference this user. It uses the
                // delete-specific message Err_547_Borrar.
                if (ex.Number == 547)
                {
                    throw new BusinessException(Err_547_Borrar);
                }
                if (ex.Number == 2627)
                {
                    throw new BusinessException(Err_2627);
                }
                else
                {
                    throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". " + ex.Message, ex);
                }
            }
            catch (BusinessException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
                if (transa != null)
                {
                    transa.Dispose();
                }
            }

        }

        /// <summary>
        /// Runs the query at once and returns every user as tracked entities, sorted by NOMBRE.
        /// </summary>
        public static List<USUARIO> Lista()
        {
            try
            {
                DataLinqDataContext baseDatos = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                return (from registros in baseDatos.USUARIO orderby registros.NOMBRE select registros).ToList<USUARIO>();

            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            { }
        }

        /// <summary>
        /// Returns an untyped IQueryable of anonymous {Codigo, Descripcion} items sorted by NOMBRE.
        /// Execution is deferred, so database errors surface when the caller enumerates the result,
        /// outside this try block.
        /// </summary>
        public static IQueryable Listar()
        {
            try
            {
                IOrderedQueryable<USUARIO> consulta = from registros in new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).USUARIO
                                                      orderby registros.NOMBRE
                                                      select registros;

                return from registros in consulta
                                                    select new
                                                    {
                                                        // Null surnames become empty strings, so no part of
                                                        // the concatenation is null. For example, "Ana" with
                                                        // APELLIDO1 null and APELLIDO2 "Ruiz" gives "Ana
                                                        // Ruiz", with two spaces.
                                                        Codigo = registros.ID_USUARIO,
                                                        Descripcion = registros.NOMBRE + " " + (registros.APELLIDO1 ?? "") + " " + (registros.APELLIDO2 ?? "")
                                                    };

            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            { }
        }

        public static IQueryable Listar(string filtroNombre, string filtroApellido, string filtroEmail)
        {
            try
            {
                // Only an exact empty string switches a filter off. Each active filter is a
                // substring match, and the surname text matches if either APELLIDO1 or APELLIDO2
                // contains it. The three filters are combined with AND.
                IOrderedQueryable<USUARIO> consulta = from registros in new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).USUARIO
                                    where (filtroNombre == string.Empty || registros.NOMBRE.Contains(filtroNombre))
                                    && (filtroApellido == string.Empty || registros.APELLIDO1.Contains(filtroApellido)
                                    || registros.APELLIDO2.Contains(filtroApellido))
                                    && (filtroEmail == string.Empty || registros.EMAIL.Contains(filtroEmail))
                                    orderby registros.NOMBRE
                                    select registros;

                return from registros in consulta
                    select new
                                          {
                                              Codigo = registros.ID_USUARIO,
                                              Descripcion = registros.NOMBRE + " " + (registros.APELLIDO1 ?? "") + " " + (registros.APELLIDO2 ?? "") + "  [" + registros.EMAIL + "]"
                                          };
            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            { }
        }
        /// <summary>
        /// Adds an exact ACTIVO filter, so a single call lists either active or inactive users,
        /// never both. Sorting is by the caller's ordenadoPor text instead of a fixed order.
        /// </summary>
        public static IQueryable Listar(string filtroNombre, string filtroApellido, string filtroEmail, bool filtroActivo, string ordenadoPor)
        {
            try
            {
                IQueryable<USUARIO> consulta = from registros in new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).USUARIO
                                                where (filtroNombre == string.Empty || registros.NOMBRE.Contains(filtroNombre))
                                                && (filtroApellido == string.Empty || registros.APELLIDO1.Contains(filtroApellido)
                                                || registros.APELLIDO2.Contains(filtroApellido))
                                                && (filtroEmail == string.Empty || registros.EMAIL.Contains(filtroEmail))
                                                && registros.ACTIVO == filtroActivo
                                                select registros;

                var resultado = from registros in consulta
                                 select new
                                 {
                                     // Descripcion has three shapes. Both surnames null gives
                                     // "NOMBRE  [EMAIL]". Only APELLIDO1 set gives "NOMBRE
                                     // APELLIDO1   [EMAIL]". Any case with APELLIDO2 set gives
                                     // "NOMBRE APELLIDO1 APELLIDO2" without the email; for
                                     // example, A1 null and A2 "Ruiz" gives "Ana  Ruiz".
                                     Codigo = registros.ID_USUARIO,
                                     Descripcion = (registros.APELLIDO1 == null && registros.APELLIDO2 == null)
                                         ? registros.NOMBRE + "  [" + registros.EMAIL + "]"
                                         : ((registros.APELLIDO1 != null && registros.APELLIDO2 == null)
                                             ? registros.NOMBRE + " " + registros.APELLIDO1 + "   [" + registros.EMAIL + "]"
                                             : registros.NOMBRE + " " + (registros.APELLIDO1 ?? "") + " " + registros.APELLIDO2),
                                     Email = registros.EMAIL,
                                     Activo = registros.ACTIVO
                                 };

                // The sort is applied to the anonymous projection, so the names in ordenadoPor
                // must be members of it (Codigo, Descripcion, Email, Activo), not table columns.
                return resultado.OrderBy(ordenadoPor, "Codigo,Descripcion");

            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            { }
        }
        /// <summary>
        /// Uses the same three filters as the three-parameter Listar, but returns a materialized
        /// list of full entities. It applies no ACTIVO filter and no ordering.
        /// </summary>
        public static List<USUARIO> ListarUsuarios(string filtroNombre, string filtroApellido, string filtroEmail)
        {
            try
            {
                DataLinqDataContext baseDatos = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                return (from registros in baseDatos.USUARIO
                        where (filtroNombre == string.Empty || registros.NOMBRE.Contains(filtroNombre))
                        && (filtroApellido == string.Empty || registros.APELLIDO1.Contains(filtroApellido)
                        || registros.APELLIDO2.Contains(filtroApellido))
                        && (filtroEmail == string.Empty || registros.EMAIL.Contains(filtroEmail))
                        select registros).ToList<USUARIO>();
            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            { }
        }
        /// <summary>
        /// Exposes the raw columns, with ID_USUARIO renamed to ID_PERSONA. Null surnames stay null,
        /// unlike the Descripcion strings built elsewhere.
        /// </summary>
        public static IQueryable ListarParaBusquedas()
        {
            try
            {
                IOrderedQueryable<USUARIO> consulta = from registros in new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).USUARIO
                                                      orderby registros.NOMBRE
                                                      select registros;

                return from registros in consulta                      
                                                          select new
                                                          {
                                                              ID_PERSONA = registros.ID_USUARIO,
                                                              NOMBRE = registros.NOMBRE,                                                              
                                                              APELLIDO1 = registros.APELLIDO1,
                                                              APELLIDO2 = registros.APELLIDO2,
                                                              EMAIL = registros.EMAIL,
                                                              Activo = registros.ACTIVO
                                                          };          
            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            { }
        }
        /// <summary>
        /// Applies the same filters as the five-parameter Listar over the ID_PERSONA projection.
        /// Execution stays deferred until the caller enumerates.
        /// </summary>
        public static IQueryable ListarParaBusquedas(string filtroNombre, string filtroApellido, string filtroEmail, bool filtroActivo, string ordenadoPor)
        {
            try
            {
                IQueryable<USUARIO> consulta = from registros in new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).USUARIO
                                                where (filtroNombre == string.Empty || registros.NOMBRE.Contains(filtroNombre))
                                                    && (filtroApellido == string.Empty || registros.APELLIDO1.Contains(filtroApellido)
                                                    || registros.APELLIDO2.Contains(filtroApellido)) 
                                                    && (filtroEmail == string.Empty || registros.EMAIL.Contains(filtroEmail))
                                                    && registros.ACTIVO == filtroActivo
                                                select registros;

                var resultado =  from registros in consulta
                                                          select new
                                                          {
                                                              ID_PERSONA = registros.ID_USUARIO,
                                                              NOMBRE = registros.NOMBRE,
                                                              APELLIDO1 = registros.APELLIDO1,
                                                              APELLIDO2 = registros.APELLIDO2,
                                                              EMAIL = registros.EMAIL,
                                                              Activo = registros.ACTIVO                                                              
                                                          };             
                                                
                // Here the names in ordenadoPor must refer to this projection's members, such as
                // ID_PERSONA, NOMBRE or EMAIL.
                return resultado.OrderBy(ordenadoPor, "ID_PERSONA,EMAIL");
            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            { }
        }
        /// <summary>
        /// Returns true when at least one user has exactly this email. It does not look at ACTIVO,
        /// so inactive users also pass.
        /// </summary>
        public static Boolean ValidarUsuarioLogeo(string email)
        {
            try
            {
                DataLinqDataContext baseDatos = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                IQueryable<USUARIO> consulta = from registros in baseDatos.USUARIO
                                          where registros.EMAIL.Equals(email)
                                          select registros;
                return consulta.Count() > 0;
            }
            catch (Exception ex)
            {
                throw new Exception(Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            { }
        }
        #endregion

        /// <summary>
        /// One shared instance with an empty property name serves every PropertyChanging call, so
        /// raising the event allocates nothing.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
