/*
 * Contract for objects that Activate and Deactive switch between the active and inactive states.
 */
namespace AccessControl.ViewModels.Abstractions;

public interface IHandleActiveState
{
    bool IsActive { get; }
    void Activate();
    void Deactive();
}
