#pragma warning disable 1591

namespace RALVAVEX.GRSalas.BC
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="RALVAVEX_GRSalas")]
	public partial class DataLinqDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    #endregion
		
		public DataLinqDataContext() : 
				base(global::RALVAVEX.GRSalas.BC.Properties.Settings.Default.RALVAVEX_GRSalasConnectionString3, mappingSource)
		{
			OnCreated();
		}
		
		public DataLinqDataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public DataLinqDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public DataLinqDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public DataLinqDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public System.Data.Linq.Table<EDIFICIO> EDIFICIO
		{
			get
			{
				return this.GetTable<EDIFICIO>();
			}
		}
		
		public System.Data.Linq.Table<USUARIO> USUARIO
		{
			get
			{
				return this.GetTable<USUARIO>();
			}
		}
		
		public System.Data.Linq.Table<IDIOMA> IDIOMA
		{
			get
			{
				return this.GetTable<IDIOMA>();
			}
		}
		
		public System.Data.Linq.Table<LOG> LOG
		{
			get
			{
				return this.GetTable<LOG>();
			}
		}
		
		public System.Data.Linq.Table<MENU> MENU
		{
			get
			{
				return this.GetTable<MENU>();
			}
		}
		
		public System.Data.Linq.Table<MENU_IDIOMA> MENU_IDIOMA
		{
			get
			{
				return this.GetTable<MENU_IDIOMA>();
			}
		}
		
		public System.Data.Linq.Table<MENU_PANTALLA> MENU_PANTALLA
		{
			get
			{
				return this.GetTable<MENU_PANTALLA>();
			}
		}
		
		public System.Data.Linq.Table<PREFERENCIAS> PREFERENCIAS
		{
			get
			{
				return this.GetTable<PREFERENCIAS>();
			}
		}
		
		public System.Data.Linq.Table<RESERVA_CONVOCATORIA> RESERVA_CONVOCATORIA
		{
			get
			{
				return this.GetTable<RESERVA_CONVOCATORIA>();
			}
		}
		
		public System.Data.Linq.Table<RESERVA_CONVOCATORIA_ASISTENTE> RESERVA_CONVOCATORIA_ASISTENTE
		{
			get
			{
				return this.GetTable<RESERVA_CONVOCATORIA_ASISTENTE>();
			}
		}
		
		public System.Data.Linq.Table<RESERVA_REPETICION> RESERVA_REPETICION
		{
			get
			{
				return this.GetTable<RESERVA_REPETICION>();
			}
		}
		
		public System.Data.Linq.Table<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> RESERVA_REPETICION_CONVOCATORIA_ASISTENTE
		{
			get
			{
				return this.GetTable<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE>();
			}
		}
		
		public System.Data.Linq.Table<RESERVA_REPETICION_TIPO_RECURSO> RESERVA_REPETICION_TIPO_RECURSO
		{
			get
			{
				return this.GetTable<RESERVA_REPETICION_TIPO_RECURSO>();
			}
		}
		
		public System.Data.Linq.Table<RESERVA_TIPO_RECURSO> RESERVA_TIPO_RECURSO
		{
			get
			{
				return this.GetTable<RESERVA_TIPO_RECURSO>();
			}
		}
		
		public System.Data.Linq.Table<SALA> SALA
		{
			get
			{
				return this.GetTable<SALA>();
			}
		}
		
		public System.Data.Linq.Table<SALA_TIPO_RECURSO> SALA_TIPO_RECURSO
		{
			get
			{
				return this.GetTable<SALA_TIPO_RECURSO>();
			}
		}
		
		public System.Data.Linq.Table<TIME_ZONE> TIME_ZONE
		{
			get
			{
				return this.GetTable<TIME_ZONE>();
			}
		}
		
		public System.Data.Linq.Table<TIPO_RECURSO> TIPO_RECURSO
		{
			get
			{
				return this.GetTable<TIPO_RECURSO>();
			}
		}
		
		public System.Data.Linq.Table<TIPO_RECURSO_IDIOMA> TIPO_RECURSO_IDIOMA
		{
			get
			{
				return this.GetTable<TIPO_RECURSO_IDIOMA>();
			}
		}
		
		public System.Data.Linq.Table<RESERVA> RESERVA
		{
			get
			{
				return this.GetTable<RESERVA>();
			}
		}
		
		public System.Data.Linq.Table<LOG_OPERACIONES_SALAS> LOG_OPERACIONES_SALAS
		{
			get
			{
				return this.GetTable<LOG_OPERACIONES_SALAS>();
			}
		}
	}
}
#pragma warning restore 1591
