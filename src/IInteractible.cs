public interface IInteractible
{
    void Interact();
}
