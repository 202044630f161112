/*
 * Copies field values between objects by reflection and passes login credentials to a master
 * service, first turning the password into a string of three-digit byte codes.
 */
using System;
using System.Text;
using Avalora.ExceptionManagement;
using RALVAVEX.GRSalas.BC.WSRalvavexBuscador;
using System.Reflection;
using Avalora.Criptography;


public static class Comun
{
    public static void RellenaPropiedadesObjeto(object dsValores, object miObjeto)
    {
        try
        {
            FieldInfo[] camposValores = dsValores.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public);
            FieldInfo[] camposObjeto = miObjeto.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public);
            // Fields are matched by position, not by name, and the loop runs over the target's
            // fields, so a source with fewer fields throws.
            for (int i = 0; i <= camposObjeto.Length - 1; i++)
            {
                object valor = camposValores[i].GetValue(dsValores);
                camposObjeto[i].SetValue(miObjeto, valor);
            }
        }
        catch (Exception mierror)
        {
            // Only the message survives; the original exception type and stack trace are dropped.
            throw new Exception(mierror.Message);
        }

    }

    public static string ConvertToAscii(string pass)
    {
        string ascii = string.Empty;
        try
        {
            byte[] toASCII = Encoding.ASCII.GetBytes(pass);
            for (int i = 0; i <= toASCII.Length - 1; i++)
            {
                // Each byte becomes three digits, so "Ab" gives "065098"; characters outside ASCII
                // encode as 63.
                ascii += toASCII[i].ToString().PadLeft(3, '0');
            }
        }
        catch { }
        return ascii;
    }

    public static string ValidarRALVAVEXMasterBD(ServiceRalvavexMasterBD RalvavexMaster, string Email, string Password, string codigoApli, string aplicacion, string url)
    {

        return RalvavexMaster.Login(Email, ConvertToAscii(Password), codigoApli, aplicacion, url);
    }

}
