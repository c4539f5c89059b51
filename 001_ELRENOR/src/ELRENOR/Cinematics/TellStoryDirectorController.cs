/*
 * Derives from DirectorController and adds no members or overrides of its own.
 */
namespace ELRENOR.Cinematics
{
public class TellStoryDirectorController : DirectorController
{
}
}
