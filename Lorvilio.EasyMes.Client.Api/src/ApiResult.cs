namespace Lorvilio.EasyMes.Client.Api;

/// <summary>
/// Answer envelope of the EasyMes API: a status and the data.
/// </summary>
public class ApiResult<T>
{
    public ApiStatus Status { get; set; }

    public T Data { get; set; }
}

/// <summary>
/// Answer envelope of the EasyMes API for lists.
/// </summary>
public class ApiResultList<T>
{
    public ApiStatus Status { get; set; }

    public List<T> Data { get; set; }
}

public class ApiStatus
{
    public bool Success { get; set; }
}

/// <summary>
/// Id of a record the API created or updated.
/// </summary>
public class IdModel
{
    public Guid Id { get; set; }
}
