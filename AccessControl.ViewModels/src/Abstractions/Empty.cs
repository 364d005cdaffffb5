/*
 * Declares a record with no members, so every two instances compare equal by value.
 */
namespace AccessControl.ViewModels.Abstractions;
public record Empty;
