/*
 * Lists four progress form states, Update through Notify, numbered zero to three.
 */
namespace IXREFEN.ALRAVIA.Shared.Publisher
{
    public enum ProgressFormState
    { 
        Update,
        Close,
        Cancel,
        Notify
    };
}
