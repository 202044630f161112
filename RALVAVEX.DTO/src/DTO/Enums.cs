/*
 * Maps reservation and room-repetition states to single-character codes held as enum values.
 */
namespace RALVAVEX.DTO.Enums
{
    public enum EstadoSaladesaprobada { ESTADO_REPETICION_DENEGADO = 'C' }

    public enum eEstadoReserva { Confirmada = 'A' }
}
