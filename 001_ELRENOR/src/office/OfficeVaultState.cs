/*
 * Base class for the vault minigame's states, tied to its window type.
 */
namespace office
{
    internal abstract class OfficeVaultState : BaseMinigameState<OfficeVaultMinigameWindow>
    {
    }
}
