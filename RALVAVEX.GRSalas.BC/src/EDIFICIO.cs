/*
 * Maps the dbo.EDIFICIO table for LINQ to SQL and adds the building's data operations to the
 * mapped entity. Property setters raise change notifications that the data context uses for
 * tracking. The PREFERENCIAS, SALA and TIME_ZONE associations keep both ends of each link in step
 * through attach/detach callbacks and the TIME_ZONE setter. Obtener loads a row into this object,
 * Guardar validates and then inserts or updates, Borrar deletes and falls back to a cascading Baja
 * when a foreign key blocks the delete, and the static methods return ordered or filtered queries.
 * Every operation except the Baja overload that is handed a scope and context opens its own
 * DataLinqDataContext from the "conex" connection string, and the writing ones run in a
 * TransactionScope and record the SQL they issued in an audit entry.
 */
namespace RALVAVEX.GRSalas.BC
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Linq;
	using System.Linq.Dynamic.Core;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
	using System.Runtime.Serialization;
	using System.Transactions;
	using System.Web;
	using System.Text;

	/// <summary>
	/// Clase EDIFICIO : 
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.EDIFICIO")]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	public class EDIFICIO : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared args object with an empty property name, reused by every SendPropertyChanging
		/// call so nothing is allocated per change; LINQ to SQL listens for PropertyChanging to
		/// learn that a tracked entity is about to be modified.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		#region MANEJADORES DE EVENTOS
		public event PropertyChangingEventHandler PropertyChanging;
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raised before a field is overwritten and carries no property name, so listeners learn
		/// only that this entity is about to change, not which member.
		/// </summary>
		protected virtual void SendPropertyChanging() {
			if ((this.PropertyChanging != null)) {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Raised after the new value is stored and carries the member name, or "TIME_ZONE" when
		/// the association itself changes.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName) {
			if ((this.PropertyChanged != null)) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#region PROPIEDADES
		
		private int _ID_EDIFICIO;
		
		private int _ID_PAIS;
		
		private string _DESC_EDIFICIO;
		
		private string _DIRECCION;
		
		private bool _BAJA;
		
		private int _ID_TIME_ZONE;

		private int? _REPETICION_VECES;
		
		private int? _REPETICION_DIAS;

		/// <summary>
		/// Holds the rows whose ID_EDIFICIO matches this building's key; Initialize creates it with
		/// attach/detach callbacks, so it is never null after construction or deserialization.
		/// </summary>
		private EntitySet<PREFERENCIAS> _PREFERENCIAS;
		
		private EntitySet<SALA> _SALA;
		
		/// <summary>
		/// Holds the loaded or assigned TIME_ZONE; ID_TIME_ZONE is the foreign key that must stay
		/// in step with it.
		/// </summary>
		private EntityRef<TIME_ZONE> _TIME_ZONE;
		
		/// <summary>
		/// Initialize has to run here because the association getters and setters use the EntitySet
		/// fields without a null check.
		/// </summary>
		public EDIFICIO()
		{
			this.Initialize();
		}
		
		/// <summary>
		/// The database fills this identity column; AutoSync OnInsert copies the generated value
		/// back into the entity after an insert, which Guardar reads once SubmitChanges returns.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_EDIFICIO", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		public int ID_EDIFICIO
		{
			get
			{
				return this._ID_EDIFICIO;
			}
			// Every column setter follows this pattern: skip when the value is unchanged, announce
			// the change, store, then name the changed property, so assigning the same value is
			// never tracked as a modification.
			set
			{
				if ((this._ID_EDIFICIO != value))
				{
					this.SendPropertyChanging();
					this._ID_EDIFICIO = value;
					this.SendPropertyChanged("ID_EDIFICIO");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_PAIS", DbType="Int NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		public int ID_PAIS
		{
			get
			{
				return this._ID_PAIS;
			}
			set
			{
				if ((this._ID_PAIS != value))
				{
					this.SendPropertyChanging();
					this._ID_PAIS = value;
					this.SendPropertyChanged("ID_PAIS");
				}
			}
		}
		
		/// <summary>
		/// The column allows at most 150 characters and no NULL; Validar rejects an empty string
		/// before any save.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DESC_EDIFICIO", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		public string DESC_EDIFICIO
		{
			get
			{
				return this._DESC_EDIFICIO;
			}
			set
			{
				if ((this._DESC_EDIFICIO != value))
				{
					this.SendPropertyChanging();
					this._DESC_EDIFICIO = value;
					this.SendPropertyChanged("DESC_EDIFICIO");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DIRECCION", DbType="NVarChar(150)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		public string DIRECCION
		{
			get
			{
				return this._DIRECCION;
			}
			set
			{
				if ((this._DIRECCION != value))
				{
					this.SendPropertyChanging();
					this._DIRECCION = value;
					this.SendPropertyChanged("DIRECCION");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BAJA", DbType="Bit NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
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
					this.SendPropertyChanging();
					this._BAJA = value;
					this.SendPropertyChanged("BAJA");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_TIME_ZONE", DbType="Int NOT NULL")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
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
					// Once the TIME_ZONE reference is loaded or assigned, the key may only change
					// through the TIME_ZONE property, so setting it directly throws
					// ForeignKeyReferenceAlreadyHasValueException.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_REPETICION_VECES", DbType="Int")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
		public int? REPETICION_VECES
		{
			get
			{
				return this._REPETICION_VECES;
			}
			set
			{
				if ((this._REPETICION_VECES != value))
				{
					this.SendPropertyChanging();
					this._REPETICION_VECES = value;
					this.SendPropertyChanged("REPETICION_VECES");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_REPETICION_DIAS", DbType="Int")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=8)]
		public int? REPETICION_DIAS
		{
			get
			{
				return this._REPETICION_DIAS;
			}
			set
			{
				if ((this._REPETICION_DIAS != value))
				{
					this.SendPropertyChanging();
					this._REPETICION_DIAS = value;
					this.SendPropertyChanged("REPETICION_DIAS");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="EDIFICIO_PREFERENCIAS", Storage="_PREFERENCIAS", ThisKey="ID_EDIFICIO", OtherKey="ID_EDIFICIO")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=9, EmitDefaultValue=false)]
		public EntitySet<PREFERENCIAS> PREFERENCIAS
		{
			// While serializing, a set that was never loaded returns null; with
			// EmitDefaultValue=false the member is then left out rather than enumerated, so
			// serialization does not pull related rows from the database.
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
				// Assign swaps the set's contents, and the attach/detach callbacks keep each
				// item's EDIFICIO reference pointing at this building.
				this._PREFERENCIAS.Assign(value);
			}
		}
		
		/// <summary>
		/// Rooms joined on ID_EDIFICIO; ExisteRelaciones and the serializer read this set through
		/// the getter below.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="EDIFICIO_SALA", Storage="_SALA", ThisKey="ID_EDIFICIO", OtherKey="ID_EDIFICIO")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=10, EmitDefaultValue=false)]
		public EntitySet<SALA> SALA
		{
			get
			{
				if (serializing && !this._SALA.HasLoadedOrAssignedValues)
				{
					return null;
				}
				return this._SALA;
			}
			set
			{
				this._SALA.Assign(value);
			}
		}

		/// <summary>
		/// Has no DataMember, so the time zone object is never serialized; only its key travels,
		/// through ID_TIME_ZONE.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TIME_ZONE_EDIFICIO", Storage="_TIME_ZONE", ThisKey="ID_TIME_ZONE", OtherKey="ID_TIME_ZONE", IsForeignKey=true)]
		public TIME_ZONE TIME_ZONE
		{
			get
			{
				return this._TIME_ZONE.Entity;
			}
			set
			{
				TIME_ZONE previousValue = this._TIME_ZONE.Entity;
				// The HasLoadedOrAssignedValue test lets even a first null assignment run, which
				// marks the reference as assigned.
				if (((previousValue != value) || (this._TIME_ZONE.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// Takes this building out of the previous time zone's EDIFICIO collection so
					// the old parent no longer lists it.
					if ((previousValue != null))
					{
						this._TIME_ZONE.Entity = null;
						previousValue.EDIFICIO.Remove(this);
					}
					this._TIME_ZONE.Entity = value;
					// Example: assigning a TIME_ZONE whose ID_TIME_ZONE is 3 adds this building to
					// its EDIFICIO set and sets the key to 3; assigning null sets the key to 0,
					// which Validar later rejects.
					if ((value != null))
					{
						value.EDIFICIO.Add(this);
						// Writes the field rather than the ID_TIME_ZONE property, because that
						// setter would throw now that the reference holds a value.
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
		#endregion
		#region ATACHMENTS
		
		/// <summary>
		/// Invoked by the PREFERENCIAS set when an item is added; points the child back at this
		/// building so both ends agree.
		/// </summary>
		private void attach_PREFERENCIAS(PREFERENCIAS entity)
		{
			this.SendPropertyChanging();
			entity.EDIFICIO = this;
		}
		
		/// <summary>
		/// Invoked when an item leaves the set; clears the child's reference to this building.
		/// </summary>
		private void detach_PREFERENCIAS(PREFERENCIAS entity)
		{
			this.SendPropertyChanging();
			entity.EDIFICIO = null;
		}
		
		/// <summary>
		/// The same back-reference upkeep for rooms added to or removed from SALA.
		/// </summary>
		private void attach_SALA(SALA entity)
		{
			this.SendPropertyChanging();
			entity.EDIFICIO = this;
		}
		
		private void detach_SALA(SALA entity)
		{
			this.SendPropertyChanging();
			entity.EDIFICIO = null;
		}
		#endregion
		#region INICIALIZADORES
		/// <summary>
		/// Builds the two child sets wired to their callbacks and leaves TIME_ZONE as an empty
		/// reference; shared by the constructor and OnDeserializing.
		/// </summary>
		private void Initialize()
		{
			this._PREFERENCIAS = new EntitySet<PREFERENCIAS>(new Action<PREFERENCIAS>(this.attach_PREFERENCIAS), new Action<PREFERENCIAS>(this.detach_PREFERENCIAS));
			this._SALA = new EntitySet<SALA>(new Action<SALA>(this.attach_SALA), new Action<SALA>(this.detach_SALA));
			this._TIME_ZONE = default(EntityRef<TIME_ZONE>);
		}
		
		[global::System.Runtime.Serialization.OnDeserializingAttribute()]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OnDeserializing(StreamingContext context)
		{
			// The data contract serializer does not call constructors, so the sets are created
			// here before incoming members are read into them.
			this.Initialize();
		}

		[global::System.Runtime.Serialization.OnSerializingAttribute()]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OnSerializing(StreamingContext context)
		{
			// Read by the PREFERENCIAS and SALA getters; true only between OnSerializing and
			// OnSerialized.
			this.serializing = true;
		}

		[global::System.Runtime.Serialization.OnSerializedAttribute()]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OnSerialized(StreamingContext context)
		{
			this.serializing = false;
		}
		#endregion
		private bool serializing;
		/// <summary>
		/// inicializa el objeto EDIFICIO, recuperando un registro de la BD a traves de su id
		/// </summary>
		/// <param name="idEdificio">The id Edificio.</param>
		public EDIFICIO(int idEdificio) : this()
		{
			// Runs after the parameterless constructor has set up the associations; if no row has
			// this id, the object keeps its default values.
			Obtener(idEdificio);
		}
		/// <summary>
		/// Obtiene objeto edificio desde la bd a traves de su id
		/// </summary>
		/// <param name="id">The id.</param>
		/// <exception cref="Exception">Se ha producido un error en la obtención del edificio</exception>
		public void Obtener(int id)
		{
			
			try
			{
				// A new data context per call, built from the "conex" connection string.
				DataLinqDataContext db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());
				
				EDIFICIO oEdificio;

				oEdificio = (from registros in db.EDIFICIO
				where registros.ID_EDIFICIO == id
				select registros).FirstOrDefault<EDIFICIO>();
				if ( oEdificio != null)
				{
					// Hands the loaded row and this instance to Comun.RellenaPropiedadesObjeto;
					// this object itself is never attached to the context.
					Comun.RellenaPropiedadesObjeto(oEdificio, this);
				}
			}
			catch(Exception ex)
			{
				// Any failure, including a missing "conex" entry, is rethrown with the resource
				// error text and the method name, keeping the original as InnerException.
				throw new Exception ( Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " , ex);
			}
		}
		private void RellenaPropiedad(object Valores, object ObjetoRellenar)
		{
			Valores.GetType().GetProperties();
		}

		/// <summary>
		/// Validaciones para Grabar
		/// </summary>
		/// <returns>bool</returns>
		private bool Validar()
		{
			// Gathers every failed rule rather than stopping at the first and builds an HTML list:
			// "<UL>" is written only on the first failure and "</UL>" once at the end, so an empty
			// name with ID_PAIS 0 gives "<UL><LI>Val_Nombre</LI><LI>Val_Pais</LI></UL>" with the
			// resource texts.
			bool Error = false;
			StringBuilder sError = new StringBuilder();

			if ( this.DESC_EDIFICIO == String.Empty)
			{
				if (!Error)
				{
					Error=true; sError.Append("<UL>");
				}
				sError.Append ("<LI>" + Resources.Resource.Val_Nombre + "</LI>");
			}

			// Keys of zero or below count as not chosen; these NOT NULL int columns hold 0 when
			// never set.
			if ( this.ID_PAIS <= 0)
			{
				if (!Error)
				{
					Error=true; sError.Append("<UL>");
				}
				sError.Append ("<LI>" + Resources.Resource.Val_Pais + "</LI>");
			}

			if ( this.ID_TIME_ZONE <= 0)
			{
				if (!Error)
				{
					Error=true; sError.Append("<UL>");
				}
				sError.Append ("<LI>" + Resources.Resource.Val_TimeZone + "</LI>");
			}
			if (Error)
			{
				sError.Append("</UL>");
			}

			// The method either throws a BusinessException carrying the HTML list or returns true;
			// it never returns false.
			if (Error)
				throw new Avalora.ExceptionManagement.BusinessException(sError.ToString()) ;

			return true;
		}

		/// <summary>
		///  devuelve true si existen elementos dependientes de este edificio (salas)
		/// </summary>
		/// <returns>booleano</returns>
		public bool ExisteRelaciones()
		{
			// True only when the SALA set is non-null and holds at least one room; preferences are
			// not counted.
			bool blnExisteRelaciones = false;


			if (this.SALA != null)
			{
				if (this.SALA.Count > 0)
				{
					blnExisteRelaciones = true;
				}
			}

			return blnExisteRelaciones;
		}

		/// <summary>
		/// Guarda o Actualiza el contenido de la clase EDIFICIO en la BD.
		/// </summary>
		public void Guardar()
		{
			
			// Created before the try so the finally can dispose it; contexts opened while it is
			// ambient, including the one handed to Baja, enlist in this transaction.
			TransactionScope oTx = new TransactionScope();

			try
			{
				if (this.Validar())
				{
					DataLinqDataContext db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());
					
					IQueryable<EDIFICIO> iQEdificio =
						from registros in db.EDIFICIO
						where registros.ID_EDIFICIO == ID_EDIFICIO
						select registros;
					// A row with this ID means update, otherwise insert; an unsaved object still
					// has ID_EDIFICIO 0 and takes the insert branch when no row has that key.
					if (iQEdificio.Count<EDIFICIO>() > 0)
					{
						// Set only when BAJA goes from false to true: stored false with this.BAJA
						// true cascades, while stored true with this.BAJA false just clears the
						// flag and leaves rooms and preferences alone.
						bool bBaja =false;
						//si cambia el campo baja de bajo a alto necesitamos dar de baja las preferencias y las salas relacionadas
						if (iQEdificio.First<EDIFICIO>().BAJA != this.BAJA)
						{
							if (this.BAJA ==true)
							{
								bBaja =true;
							}
						}
						// Each First() call reruns the query, but the context's identity tracking
						// returns the same tracked instance, so every assignment lands on one
						// entity that SubmitChanges then updates.
						iQEdificio.First<EDIFICIO>().ID_EDIFICIO =this.ID_EDIFICIO;
						iQEdificio.First<EDIFICIO>().DESC_EDIFICIO =this.DESC_EDIFICIO;
						iQEdificio.First<EDIFICIO>().ID_PAIS =this.ID_PAIS;
						iQEdificio.First<EDIFICIO>().BAJA =this.BAJA;
						iQEdificio.First<EDIFICIO>().DIRECCION =this.DIRECCION;
						iQEdificio.First<EDIFICIO>().REPETICION_DIAS =this.REPETICION_DIAS;
						iQEdificio.First<EDIFICIO>().REPETICION_VECES =this.REPETICION_VECES;
						iQEdificio.First<EDIFICIO>().ID_TIME_ZONE =this.ID_TIME_ZONE;

						if (bBaja) //dar de baja las preferencias y las salas relacionadas
						{
							// Baja works on this context and scope, submits the pending updates
							// together with its cascade, then completes and disposes oTx itself.
							Baja(oTx, db);
						}
						System.IO.StringWriter writer = new System.IO.StringWriter();
						// Attaching a writer makes LINQ to SQL write the SQL issued by
						// SubmitChanges into it; that text becomes the audit record below.
						db.Log = writer;
						db.SubmitChanges();
					}
					else
					{
						// Inserts a new entity copied from this object's values rather than this
						// instance; the generated key is then copied back into this object.
						EDIFICIO Edificio = new EDIFICIO(); 
						Edificio.ID_EDIFICIO =ID_EDIFICIO;
						Edificio.DESC_EDIFICIO =DESC_EDIFICIO;
						Edificio.ID_PAIS =ID_PAIS;
						Edificio.DIRECCION =DIRECCION;
						Edificio.REPETICION_DIAS = REPETICION_DIAS;
						Edificio.REPETICION_VECES = REPETICION_VECES;
						Edificio.BAJA =BAJA;
						Edificio.ID_TIME_ZONE = ID_TIME_ZONE;

						db.EDIFICIO.InsertOnSubmit(Edificio);
						System.IO.StringWriter writer = new System.IO.StringWriter();
						db.Log = writer;
						db.SubmitChanges();
						this.ID_EDIFICIO = Edificio.ID_EDIFICIO;
						
					}

					try
					{
						oTx.Complete();
						oTx.Dispose();
						oTx =null;
					}
					catch(Exception ex)
					{
						// An ObjectDisposedException (.NET) or InvalidOperationException (Mono) here means Baja already completed and
						// disposed the scope, so it is ignored. Any other error is rethrown.
						if (ex.GetType().FullName != "System.ObjectDisposedException" && ex.GetType().FullName != "System.InvalidOperationException")
						{
							throw ex;
						}
					}
					// Audit entry with the application name from AppSettings, this class and
					// method, the session user's EMAIL and the captured SQL; it needs a web
					// request whose session holds a USUARIO under "USUARIO_SESION". The
					// transaction has committed by now, so a failure here does not undo the save.
					new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Auditoria, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((RALVAVEX.GRSalas.BC.USUARIO)(System.Web.HttpContext.Current.Session["USUARIO_SESION"])).EMAIL, db.Log.ToString());
				}
			}
			catch(System.Data.SqlClient.SqlException SQLex)
			{
				if ( SQLex.Number == 547 ) // Restricción del constraint FOREIGN KEY    
				{
					throw new Avalora.ExceptionManagement.BusinessException(Resources.Resource.Err_547_Grabar);	
				}
				else
					if ( SQLex.Number == 2627 ) // Restricción de inclumpliento de una restricción UNIQUE KEY constraint 
				{
					throw new Avalora.ExceptionManagement.BusinessException(Resources.Resource.Err_2627);	
				}
				else
					if ( SQLex.Number == 2601) // Restricción de inclumpliento de una restricción UNIQUE INDEX constraint 
				{
					throw new Avalora.ExceptionManagement.BusinessException(Resources.Resource.Err_2601_Mail);	
				}
				else
					throw new System.Exception (Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + SQLex.Message, SQLex );
			}
			catch (Avalora.ExceptionManagement.BusinessException ex)
			{
				// Rethrown unchanged so validation messages reach the caller without the generic
				// wrapper.
				throw ex;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception (Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " , ex);
			}
			finally
			{
				// oTx is still non-null whenever the code above did not clear it; disposing a
				// scope that was never completed rolls its work back.
				if (oTx != null)
					oTx.Dispose();
			}
		}
	
		/// <summary>
		/// Borra el contenido de la clase edificio en la BD.
		/// </summary>
		public void Borrar()
		{
			
			// Scope and context sit outside the try because the 547 handler below disposes both
			// before falling back to Baja.
			TransactionScope oTx = new TransactionScope();
			DataLinqDataContext db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());

			try
			{					
				IQueryable<PREFERENCIAS> oPREFERENCIAS =
					from reg in db.PREFERENCIAS
					where reg.ID_EDIFICIO == this.ID_EDIFICIO
					select reg;
				// The preference deletes are queued in the same submit as the building delete, so
				// both go through or neither does.
				if (oPREFERENCIAS.Count() >0)
				{
					db.PREFERENCIAS.DeleteAllOnSubmit(oPREFERENCIAS);
				}

				EDIFICIO oEDIFICIO;

				oEDIFICIO = (from registros in db.EDIFICIO
							 where registros.ID_EDIFICIO == ID_EDIFICIO
							 select registros).FirstOrDefault<EDIFICIO>();
				// If no row has this ID, nothing is submitted and the scope is disposed
				// uncompleted, leaving the database unchanged.
				if ( oEDIFICIO != null)
				{
					System.IO.StringWriter writer = new System.IO.StringWriter();
					db.Log = writer;

					db.EDIFICIO.DeleteOnSubmit(oEDIFICIO);
					db.SubmitChanges();		
					oTx.Complete();
					oTx.Dispose();
					oTx =null;

					new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Auditoria, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((RALVAVEX.GRSalas.BC.USUARIO)(System.Web.HttpContext.Current.Session["USUARIO_SESION"])).EMAIL, db.Log.ToString());
				}
			}
			catch (System.Data.SqlClient.SqlException SQLex)
			{
				// A foreign key conflict means other rows still reference the building; the
				// attempt is dropped and Baja() runs with its own new scope and context, setting
				// BAJA and cascading instead of deleting.
				if ( SQLex.Number == 547) //REFERENCIE constraint
				{	
					db.Dispose();
					oTx.Dispose();

					Baja();
				}
				else
				{
					if ( SQLex.Number == 2627 ) // Restricción de inclumpliento de una restricción UNIQUE KEY constraint 
					{
						throw new Avalora.ExceptionManagement.BusinessException(Resources.Resource.Err_2627);	
					}
					else
						throw new System.Exception ( Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + SQLex.Message, SQLex);
				}
			}
			catch (Avalora.ExceptionManagement.BusinessException ex)
			{
				throw ex;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception (Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " , ex);
			}
			finally
			{
				if (oTx != null)
					oTx.Dispose();
			}

		}
		/// <summary>
		/// Baja de un registro
		/// junto con todas las preferencias y las salas relacionadas con este edificio
		/// </summary>
		public void Baja(TransactionScope oTx, DataLinqDataContext db)
		{

			try
			{					
				// Runs inside the caller's scope and context: marks the stored row with BAJA =
				// true, queues deletion of its preferences and calls SALA.Baja(oTx, db, false) for
				// each room, then submits all of it in one SubmitChanges.
				IQueryable<EDIFICIO> iQEdificio =
					from registros in db.EDIFICIO
					where registros.ID_EDIFICIO == ID_EDIFICIO
					select registros;
				// With no row for this ID nothing is changed and the caller's scope is left
				// uncompleted.
				if (iQEdificio.Count<EDIFICIO>() > 0)
				{
					System.IO.StringWriter writer = new System.IO.StringWriter();
					// The log is attached before the preference and room queries run, so their
					// SELECT statements appear in the audit text along with the submitted changes.
					db.Log = writer;
					iQEdificio.First<EDIFICIO>().BAJA =true;

					//preferencias
					IQueryable<PREFERENCIAS> oPREFERENCIAS =
						from reg in db.PREFERENCIAS
						where reg.ID_EDIFICIO == this.ID_EDIFICIO
						select reg;
					if (oPREFERENCIAS.Count() >0)
					{
						db.PREFERENCIAS.DeleteAllOnSubmit(oPREFERENCIAS);
					}

					//salas
					IQueryable<SALA> oSALA =
						from reg in db.SALA
						where reg.ID_EDIFICIO == this.ID_EDIFICIO
						select reg;
					if (oSALA.Count() >0)
					{
						foreach(SALA sl in oSALA)
						{
							// Each room gets the same scope and context, so its changes join this
							// submit.
							sl.Baja(oTx, db, false);
						}
					}


					db.SubmitChanges();		
					// This commits the caller's transaction; setting the local oTx to null does
					// not clear the caller's variable, which still points at a disposed scope.
					oTx.Complete();
					oTx.Dispose();
					oTx =null;

					new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Auditoria, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((RALVAVEX.GRSalas.BC.USUARIO)(System.Web.HttpContext.Current.Session["USUARIO_SESION"])).EMAIL, db.Log.ToString());
				}
			}
			catch (Avalora.ExceptionManagement.BusinessException ex)
			{
				throw ex;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception (Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " , ex);
			}

		}
		/// <summary>
		/// Baja de un registro
		/// junto con todas las preferencias y las salas relacionadas con este edificio
		/// </summary>
		public void Baja()
		{
			
			// Self-contained form of the overload above with its own scope and context; Borrar
			// falls back to it when a delete is blocked by a foreign key.
			TransactionScope oTx = new TransactionScope();
			DataLinqDataContext db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());

			try
			{					
				IQueryable<EDIFICIO> iQEdificio =
					from registros in db.EDIFICIO
					where registros.ID_EDIFICIO == ID_EDIFICIO
					select registros;
				if (iQEdificio.Count<EDIFICIO>() > 0)
				{
					System.IO.StringWriter writer = new System.IO.StringWriter();
					db.Log = writer;
					iQEdificio.First<EDIFICIO>().BAJA =true;

					//preferencias
					IQueryable<PREFERENCIAS> oPREFERENCIAS =
						from reg in db.PREFERENCIAS
						where reg.ID_EDIFICIO == this.ID_EDIFICIO
						select reg;
					if (oPREFERENCIAS.Count() >0)
					{
						db.PREFERENCIAS.DeleteAllOnSubmit(oPREFERENCIAS);
					}

					//salas
					IQueryable<SALA> oSALA =
						from reg in db.SALA
						where reg.ID_EDIFICIO == this.ID_EDIFICIO
						select reg;
					if (oSALA.Count() >0)
					{
						foreach(SALA sl in oSALA)
						{
							// Rooms share this method's scope and context, so their changes commit
							// with the building's flag and the deleted preferences.
							sl.Baja(oTx, db, false);
						}
					}


					db.SubmitChanges();		
					oTx.Complete();
					oTx.Dispose();
					oTx =null;

					new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Auditoria, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((RALVAVEX.GRSalas.BC.USUARIO)(System.Web.HttpContext.Current.Session["USUARIO_SESION"])).EMAIL, db.Log.ToString());
				}
			}
			catch (Avalora.ExceptionManagement.BusinessException ex)
			{
				throw ex;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception (Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " , ex);
			}
			finally
			{
				// Disposes the scope only when no row was found or something failed before
				// Complete, rolling back any partial work.
				if (oTx != null)
					oTx.Dispose();
			}
		}

		/// <summary>
		/// Lista de todos los edificios ordenados por descripción
		/// </summary>
		/// <returns></returns>
		public static List<EDIFICIO> Lista()
		{
			try
			{
				DataLinqDataContext db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());
				// The list is fully loaded before returning, so query errors are caught and
				// wrapped here.
				return (from registros in db.EDIFICIO
						orderby registros.DESC_EDIFICIO
						select registros).ToList<EDIFICIO>();
			}

			catch(Exception ex)
			{
				throw new System.Exception (Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " , ex);
			}
		}

		/// <summary>
		/// Listado de EDIFICIO
		/// </summary>
		/// <returns></returns>
		public static IQueryable Listar()
		{
			try
			{
				DataLinqDataContext db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());

				// Returned unexecuted: the query runs when the caller enumerates it, so database
				// errors surface there rather than in this catch. Each row joins TIME_ZONE for its
				// id and description, and callers reach the anonymous members by name (Codigo,
				// Descripcion, Baja, IdPais, IdZonaHoraria, DescZonaHoraria).
				var consulta = from registros in db.EDIFICIO
						  orderby registros.DESC_EDIFICIO
						  select new { Codigo = registros.ID_EDIFICIO, 
									 Descripcion = registros.DESC_EDIFICIO, 
									 Baja = registros.BAJA,
									 IdPais = registros.ID_PAIS,
									 IdZonaHoraria = registros.TIME_ZONE.ID_TIME_ZONE,
									 DescZonaHoraria = registros.TIME_ZONE.DESC_TIME_ZONE};
				return consulta;		
			}
			catch(Exception ex)
			{
				throw new System.Exception (Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " , ex);
			}
		}

		/// <summary>
		/// Listado de EDIFICIO con filtros
		/// </summary>
		/// <returns></returns>
		public static IQueryable Listar(string filtroDescripcion, bool filtroBaja, 
											int? filtroIdPais, int? filtroIdZonaHoraria)
		{
			try
			{
				DataLinqDataContext db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());

				// An empty filtroDescripcion or a null int? filter turns that condition off; ("",
				// false, null, 2) returns rows with BAJA false and ID_TIME_ZONE 2. Because
				// filtroBaja is a plain bool, its null test never holds and rows are always
				// matched on BAJA.
				var consulta = (from registros in db.EDIFICIO
						  where(filtroDescripcion == string.Empty || registros.DESC_EDIFICIO.Contains(filtroDescripcion))
						  && (filtroBaja == null || registros.BAJA == filtroBaja)
						  && (filtroIdPais == null || registros.ID_PAIS == filtroIdPais)
						  && (filtroIdZonaHoraria == null || registros.ID_TIME_ZONE == filtroIdZonaHoraria)
						  orderby registros.DESC_EDIFICIO
						  select new { Codigo = registros.ID_EDIFICIO, 
									 Descripcion = registros.DESC_EDIFICIO, 
									 Baja = registros.BAJA,
									 IdPais = registros.ID_PAIS,
									 IdZonaHoraria = registros.TIME_ZONE.ID_TIME_ZONE,
									 DescZonaHoraria = registros.TIME_ZONE.DESC_TIME_ZONE});
				return consulta;		
			}
			catch(Exception ex)
			{
				throw new System.Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
			}
		}

		public static List<EDIFICIO> ListarEdificios(string filtroDescripcion, bool? filtroBaja, int? filtroIdPais, int? filtroIdZonaHoraria) {
			try {
				DataLinqDataContext db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());

				// filtroBaja is nullable here, so null returns buildings with either BAJA value;
				// full entities are loaded before returning, and no order is imposed.
				return (from registros in db.EDIFICIO
						where (filtroDescripcion == string.Empty || registros.DESC_EDIFICIO.Contains(filtroDescripcion))
						&& (filtroBaja == null || registros.BAJA == filtroBaja)
						&& (filtroIdPais == null || registros.ID_PAIS == filtroIdPais)
						&& (filtroIdZonaHoraria == null || registros.ID_TIME_ZONE.Equals(filtroIdZonaHoraria))
						select registros).ToList();
			} catch (Exception ex) {
				throw new System.Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
			}
		}

		/// <summary>
		/// Listado de EDIFICIO con filtros y ordenación personalizada
		/// </summary>
		/// <returns></returns>
		public static IQueryable Listar(string filtroDescripcion, bool filtroBaja, 
											int? filtroIdPais, int? filtroIdZonaHoraria, string ordenadoPor)
		{
			try
			{
				DataLinqDataContext db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());

				// ordenadoPor is parsed at run time by System.Linq.Dynamic.Core against the
				// projected member names, for example "Descripcion desc"; the object array is
				// supplied as the ordering's parameter values and only matters if the string uses
				// @0-style placeholders.
				var consulta = (from registros in db.EDIFICIO
						  where(filtroDescripcion == string.Empty || registros.DESC_EDIFICIO.Contains(filtroDescripcion))
						  && registros.BAJA == filtroBaja
						  && (filtroIdPais == null || registros.ID_PAIS.Equals(filtroIdPais))
						  && (filtroIdZonaHoraria == null || registros.ID_TIME_ZONE.Equals(filtroIdZonaHoraria))
						  select new { Codigo = registros.ID_EDIFICIO, 
									 Descripcion = registros.DESC_EDIFICIO, 
									 Baja = registros.BAJA,
									 IdPais = registros.ID_PAIS,
									 IdZonaHoraria = registros.TIME_ZONE.ID_TIME_ZONE,
									 DescZonaHoraria = registros.TIME_ZONE.DESC_TIME_ZONE}).OrderBy(ordenadoPor, new object[] {"Codigo,Descripcion"});
				return consulta;		
			}
			catch(Exception ex)
			{
				throw new System.Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
			}
		}
    }

}
