namespace Lorvilio.Mes.Model.Configuration;

/// <summary>
/// How MES receives readings. None turns MES off; Local runs the MES coordinator in this process,
/// Remote sends readings to the actor at MesConfig.MesRemoteActorPath, Http answers the sender of
/// each reading batch.
/// </summary>
public enum MesDeploymentTypes
{
    None = 0,
    Local = 10,
    Remote = 20,
    Http = 30
}
