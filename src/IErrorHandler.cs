using System.Collections;

/// <summary>
/// Shows a failed network call's error to the player and reports what the player chose.
/// </summary>
public interface IErrorHandler
{
    /// <summary>False when the handler can no longer show anything (e.g. its object is gone).</summary>
    bool IsValid();

    /// <summary>
    /// Shows the error with the choices the consequence allows and ends once the player has
    /// answered; the answer is written to outResult when one is given.
    /// </summary>
    IEnumerator DisplayErrorToUser(int errCode, string message, ErrorConsequence consequence, OutResult outResult = null);
}
