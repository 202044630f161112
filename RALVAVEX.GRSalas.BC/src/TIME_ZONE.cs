/*
 * Maps a dbo.TIME_ZONE row (id, description and VTIMEZONE text) and the EDIFICIO and PREFERENCIAS
 * rows that refer to it, and also carries its own data access. Obtener loads a row by id into the
 * current instance. Guardar validates the instance and then updates or inserts the row inside a
 * TransactionScope, and Borrar deletes the row the same way; both build a LogEntry from the SQL
 * captured by the DataContext once the scope has completed. The static Lista, ListarSalas and
 * Listar overloads read rows with optional substring filters and ordering, each opening its own
 * DataLinqDataContext from the conex connection string. The serializing flag, set by the
 * serialization callbacks, hides unloaded child collections from DataContract output.
 */
namespace RALVAVEX.GRSalas.BC
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.IO;
    using System.Linq;
    using System.Linq.Dynamic.Core;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Transactions;
    using RALVAVEX.DTO;
    using RALVAVEX.GRSalas.BC.Resources;
    using Avalora.ExceptionManagement;
    using Avalora.LOG;
    using System.Data.SqlClient;

    /// <summary>
    /// Descripción breve de TIME_ZONE
    /// </summary>
    [Table(Name="dbo.TIME_ZONE")]
    [DataContract()]
    public class TIME_ZONE : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private int _ID_TIME_ZONE;

        private string _DESC_TIME_ZONE;

        private string _VTIMEZONE;

        private EntitySet<EDIFICIO> _EDIFICIO;

        private EntitySet<PREFERENCIAS> _PREFERENCIAS;

        /// <summary>
        /// True only between OnSerializing and OnSerialized. While it is set, the EDIFICIO and
        /// PREFERENCIAS getters return null for collections never loaded or assigned, so
        /// EmitDefaultValue=false leaves them out of the output instead of loading them.
        /// </summary>
        private bool serializing;

        public TIME_ZONE()
        {
            this.Initialize();
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_TIME_ZONE", DbType="Int NOT NULL", IsPrimaryKey=true)]
        [DataMember(Order=1)]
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
                    this.SendPropertyChanging();
                    this._ID_TIME_ZONE = value;
                    this.SendPropertyChanged("ID_TIME_ZONE");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DESC_TIME_ZONE", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
        [DataMember(Order=2)]
        public string DESC_TIME_ZONE
        {
            get
            {
                return this._DESC_TIME_ZONE;
            }
            set
            {
                if ((this._DESC_TIME_ZONE != value))
                {
                    this.SendPropertyChanging();
                    this._DESC_TIME_ZONE = value;
                    this.SendPropertyChanged("DESC_TIME_ZONE");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VTIMEZONE", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
        [DataMember(Order=3)]
        public string VTIMEZONE
        {
            get
            {
                return this._VTIMEZONE;
            }
            set
            {
                if ((this._VTIMEZONE != value))
                {
                    this.SendPropertyChanging();
                    this._VTIMEZONE = value;
                    this.SendPropertyChanged("VTIMEZONE");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIME_ZONE_EDIFICIO", Storage="_EDIFICIO", ThisKey="ID_TIME_ZONE", OtherKey="ID_TIME_ZONE")]
        [DataMember(Order=4, EmitDefaultValue=false)]
        public EntitySet<EDIFICIO> EDIFICIO
        {
            get
            {
                if ((this.serializing 
                            && (this._EDIFICIO.HasLoadedOrAssignedValues == false)))
                {
                    return null;
                }
                return this._EDIFICIO;
            }
            set
            {
                // Assign replaces the set's contents with the given entities, which runs
                // attach_EDIFICIO or detach_EDIFICIO for each item added or removed.
                this._EDIFICIO.Assign(value);
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIME_ZONE_PREFERENCIAS", Storage="_PREFERENCIAS", ThisKey="ID_TIME_ZONE", OtherKey="ID_TIME_ZONE")]
        [DataMember(Order=5, EmitDefaultValue=false)]
        public EntitySet<PREFERENCIAS> PREFERENCIAS
        {
            get
            {
                if ((this.serializing 
                            && (this._PREFERENCIAS.HasLoadedOrAssignedValues == false)))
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
        /// Called by the EntitySet when an EDIFICIO is added; setting the child's TIME_ZONE keeps
        /// its back reference in step with this collection.
        /// </summary>
        private void attach_EDIFICIO(EDIFICIO entity)
        {
            this.SendPropertyChanging();
            entity.TIME_ZONE = this;
        }

        /// <summary>
        /// Called when an EDIFICIO is removed; it clears the child's reference to this time zone.
        /// </summary>
        private void detach_EDIFICIO(EDIFICIO entity)
        {
            this.SendPropertyChanging();
            entity.TIME_ZONE = null;
        }

        /// <summary>
        /// Same pair of callbacks for the PREFERENCIAS collection.
        /// </summary>
        private void attach_PREFERENCIAS(PREFERENCIAS entity)
        {
            this.SendPropertyChanging();
            entity.TIME_ZONE = this;
        }

        private void detach_PREFERENCIAS(PREFERENCIAS entity)
        {
            this.SendPropertyChanging();
            entity.TIME_ZONE = null;
        }

        /// <summary>
        /// Creates both EntitySets with their attach and detach callbacks. It must run again in
        /// OnDeserializing, because deserialization skips the constructor and the sets would
        /// otherwise stay null.
        /// </summary>
        private void Initialize()
        {
            this._EDIFICIO = new EntitySet<EDIFICIO>(new Action<EDIFICIO>(this.attach_EDIFICIO), new Action<EDIFICIO>(this.detach_EDIFICIO));
            this._PREFERENCIAS = new EntitySet<PREFERENCIAS>(new Action<PREFERENCIAS>(this.attach_PREFERENCIAS), new Action<PREFERENCIAS>(this.detach_PREFERENCIAS));
        }

        /// <summary>
        /// Este método se ejecuta antes que el objeto sea deserializado. 
        /// </summary>
        [OnDeserializing, EditorBrowsable(EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            this.Initialize();
        }

        [OnSerializing, EditorBrowsable(EditorBrowsableState.Never)]
        public void OnSerializing(StreamingContext context)
        {
            this.serializing = true;
        }

        [OnSerialized, EditorBrowsable(EditorBrowsableState.Never)]
        public void OnSerialized(StreamingContext context)
        {
            this.serializing = false;
        }

        /// <summary>
        /// Builds an instance and fills it from the database row with that id; if no row matches,
        /// the fields keep their defaults (ID 0 and null strings).
        /// </summary>
        public TIME_ZONE(int id) : this()
        {
            this.Obtener(id);
        }

        #region Métodos

        public void Obtener(int id)
        {
            try
            {
                var dc = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                // FirstOrDefault yields null when no row has this id, and in that case this
                // instance is left untouched; otherwise the loaded row and this are passed to
                // Comun.RellenaPropiedadesObjeto.
                var result = dc.TIME_ZONE.Where(registros => registros.ID_TIME_ZONE == id).FirstOrDefault();
                if (result != null)
                    Comun.RellenaPropiedadesObjeto(result, this);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing conex connection string, is rethrown wrapped
                // with the method name, with the original kept as the inner exception.
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Collects one list item per required field that equals string.Empty into a single HTML UL
        /// list and throws it as one BusinessException, so the caller sees all problems at once.
        /// With both fields empty, the message is a UL holding two LI items. It returns true
        /// otherwise.
        /// </summary>
        private Boolean Validar()
        {

            Boolean hayErrores = false;
            StringBuilder sb = new StringBuilder();

            if (this.DESC_TIME_ZONE == string.Empty)
            {
                // The <UL> is opened once, before the first item.
                if (!hayErrores)
                {
                    hayErrores = true;
                    sb.Append("<UL>");
                }
                sb.Append("<LI>" + Resource.Val_Descripcion + "</LI>");
            }

            if (this.VTIMEZONE == string.Empty)
            {
                if (!hayErrores)
                {
                    hayErrores = true;
                    sb.Append("<UL>");
                }
                sb.Append("<LI>" + Resource.Val_TimeZone + "</LI>");
            }

            // The closing tag is added only when the opening one was.
            if (hayErrores) sb.Append("</UL>");
            if (hayErrores) throw new BusinessException(sb.ToString());

            return true;

        }

        //Guardar zona horaria
        public void Guardar()
        {
            // The scope is created before the try so that the finally block can dispose it;
            // disposing it without Complete rolls the work back.
            TransactionScope transaccion = new TransactionScope();
            try
            {
                if (Validar())
                {
                    //Preparación Log
                    StringWriter st = new StringWriter();
                    DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                    var consulta = (from registros in dataContext.TIME_ZONE
                                    where registros.ID_TIME_ZONE == this.ID_TIME_ZONE
                                    select registros);

                    // An existing row with this ID_TIME_ZONE is updated, otherwise a new one is
                    // inserted. The id column is not marked as database-generated, so the caller
                    // must set ID_TIME_ZONE itself.
                    if (consulta.Count() > 0)
                    {      
                        
                        // Each First() runs the query again, but the DataContext returns the same
                        // tracked instance every time, so all three assignments land on one object
                        // that SubmitChanges then updates.
                        consulta.First().ID_TIME_ZONE = this.ID_TIME_ZONE;
                        consulta.First().DESC_TIME_ZONE = this.DESC_TIME_ZONE;
                        consulta.First().VTIMEZONE = this.VTIMEZONE;

                        // Log is set just before SubmitChanges, so it captures only the statements
                        // that call sends, not the earlier lookup; that text is then passed to the
                        // LogEntry.
                        dataContext.Log = st;
                        dataContext.SubmitChanges();
                    }
                    else
                    {

                        // A fresh entity is inserted with copies of the three columns rather than
                        // this instance, so this instance never becomes attached to the
                        // DataContext.
                        TIME_ZONE zonaHoraria = new TIME_ZONE();
                        zonaHoraria.ID_TIME_ZONE = this.ID_TIME_ZONE;
                        zonaHoraria.DESC_TIME_ZONE = this.DESC_TIME_ZONE;
                        zonaHoraria.VTIMEZONE = this.VTIMEZONE;
                        
                        dataContext.TIME_ZONE.InsertOnSubmit(zonaHoraria);

                        dataContext.Log = st;
                        dataContext.SubmitChanges();

                    }

                    //Envía el Scope
                    transaccion.Complete();
                    // The scope is disposed and set to null here so that the finally block does
                    // not dispose it again, and the log entry is built only after the commit.
                    transaccion.Dispose();
                    // The log entry takes the user's EMAIL from the USUARIO stored in Session
                    // under USUARIO_SESION, so it needs a current HTTP context with that session
                    // value set.
                    transaccion = null;

                    //Guarda la entrada en el LOG si procede
                    new LogEntry(LogType.Edit, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name, ((USUARIO)(System.Web.HttpContext.Current.Session["USUARIO_SESION"])).EMAIL, dataContext.Log.ToString());
                }

            }
            catch (SqlException Sqlexc)
            {
                // SQL errors with the numbers checked below become BusinessException with a
                // resource message; any other number is wrapped with its message appended.
                if (Sqlexc.Number == 547)
                {
                    //Foreign key.
                    throw new BusinessException(Resource.Err_547_Grabar);
                }
                else
                {
                    if (Sqlexc.Number == 2627)
                    {
                        //Primary key
                        throw new BusinessException(Resource.Err_2627);
                    }
                    else
                    {
                        if (Sqlexc.Number == 2601)
                        {
                            //MAIL clave duplicada
                            throw new BusinessException(Resource.Err_2601_Mail);
                        }
                        else
                        {
                            //En otro caso
                            throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". " + Sqlexc.Message, Sqlexc);
                        }
                    }
                }
            }
            catch (BusinessException bex)
            {
                // A BusinessException from Validar or from the SQL mapping passes through as-is
                // instead of being wrapped by the general handler below.
                throw bex;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
                // The scope is non-null here only when Complete was not reached, so any failure,
                // including a validation error, leaves the transaction uncommitted.
                if (transaccion != null) transaccion.Dispose();
            }
        }

        //Borrar zona horaria
        public void Borrar()
        {
            // Uses the same TransactionScope pattern as Guardar: complete, dispose and set to null
            // on success, with a finally block that disposes the scope otherwise.
            TransactionScope transaccion = new TransactionScope();
            DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
            try
            {
                //Prepara el Log
                StringWriter st = new StringWriter();
                TIME_ZONE classToDelete = dataContext.TIME_ZONE.Where(registros => registros.ID_TIME_ZONE == this.ID_TIME_ZONE).FirstOrDefault();
                // When no row has this id, nothing is deleted, no log entry is made, and the
                // uncompleted scope is simply disposed in finally.
                if (classToDelete != null)
                {
                    dataContext.Log = st;

                    //Elimina la zona horaria recibida mediante el DataContext
                    dataContext.TIME_ZONE.DeleteOnSubmit(classToDelete);
                    dataContext.SubmitChanges();

                    //Envía el Scope
                    transaccion.Complete();
                    transaccion.Dispose();
                    transaccion = null;

                    //Guarda la entrada en el LOG si procede
                    new LogEntry(LogType.Edit, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name, ((USUARIO)(System.Web.HttpContext.Current.Session["USUARIO_SESION"])).EMAIL, dataContext.Log.ToString());
                }

            }
            catch (SqlException Sqlexc)
            {
                // Here 547 maps to the delete message, which differs from the save message Guardar
                // uses for the same number.
                if (Sqlexc.Number == 547) //Foreign key.
                    throw new BusinessException(Resource.Err_547_Borrar);
                else
                    if (Sqlexc.Number == 2627) //Primary key
                    throw new BusinessException(Resource.Err_2627);
                else //En otro caso
                    throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". " + Sqlexc.Message, Sqlexc);
            }
            catch (BusinessException bex)
            {
                throw bex;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
                if (transaccion != null) transaccion.Dispose();
            }
        }

        public static List<TIME_ZONE> Lista()
        {
            try
            {
                var dc = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());
                // ToList runs the query immediately and returns full entities ordered by
                // description.
                return dc.TIME_ZONE.OrderBy(registros => registros.DESC_TIME_ZONE).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
        }

        public static IQueryable Listar()
        {
            try
            {
                var dc = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());
                // Returns an untyped IQueryable of anonymous rows named Codigo, Descripcion and
                // VtimeZone. The query runs only when the caller enumerates it, so this catch
                // covers only building the query.
                return dc.TIME_ZONE.OrderBy(registros => registros.DESC_TIME_ZONE)
                    .Select(registros=> new {
                        Codigo = registros.ID_TIME_ZONE,
                        Descripcion = registros.DESC_TIME_ZONE,
                        VtimeZone = registros.VTIMEZONE
                    });
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
        }

        public static IQueryable Listar(String filtroDescripcion, String filtroVtimeZone)
        {
            try
            {
                var dc = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());
                // An empty filter string turns its condition off, and a non-empty one keeps rows
                // whose column contains it; for example, an empty description with the VTIMEZONE
                // filter Europe keeps every row whose VTIMEZONE includes Europe, sorted by
                // description.
                return dc.TIME_ZONE.Where(registros => (filtroDescripcion==string.Empty || registros.DESC_TIME_ZONE.Contains(filtroDescripcion)) &&
                                                                (filtroVtimeZone == string.Empty || registros.VTIMEZONE.Contains(filtroVtimeZone)))
                                      .OrderBy(registros => registros.DESC_TIME_ZONE)
                                      .Select(registros => new {Codigo = registros.ID_TIME_ZONE,
                                                                Descripcion = registros.DESC_TIME_ZONE,
                                                                VtimeZone = registros.VTIMEZONE
                                      });
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
        }

        public static List<TIME_ZONE> ListarSalas(String filtroDescripcion, String filtroVtimeZone)
        {
            try
            {
                var dc = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                // Uses the same filters as Listar but returns full TIME_ZONE entities, loaded at
                // once and with no ordering applied.
                return dc.TIME_ZONE.Where(registros => (filtroDescripcion == string.Empty || registros.DESC_TIME_ZONE.Contains(filtroDescripcion)) &&
                                                       (filtroVtimeZone == string.Empty || registros.VTIMEZONE.Contains(filtroVtimeZone))).ToList();
                
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
        }

        public static IQueryable Listar(String filtroDescripcion, String filtroVtimeZone, String ordenadoPor)
        {
            try
            {
                var dc = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());
                var result = dc.TIME_ZONE.Where(registros => (filtroDescripcion == string.Empty || registros.DESC_TIME_ZONE.Contains(filtroDescripcion)) && 
                                                             (filtroVtimeZone == string.Empty || registros.VTIMEZONE.Contains(filtroVtimeZone)))
                                                          .Select(registros => new
                                                          {
                                                              Codigo = registros.ID_TIME_ZONE,
                                                              Descripcion = registros.DESC_TIME_ZONE,
                                                              vTimeZone= registros.VTIMEZONE
                                                          });
                // ordenadoPor is a System.Linq.Dynamic.Core ordering string parsed against this
                // projection, so it must use its property names, where the third is vTimeZone
                // rather than the VtimeZone used by the other overloads; for example, Descripcion
                // desc.
                return result.OrderBy(ordenadoPor, "Codigo,Descripcion");
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodInfo.GetCurrentMethod().Name + ". ", ex);
            }
        }

        #endregion
    }
}
