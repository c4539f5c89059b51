/*
 * Common base for picture-puzzle states, using a SnapgramMinigameWindow as the shared context.
 */
using JetBrains.Annotations;
using UnityEngine;

internal abstract class SnapgramState : BaseMinigameState<SnapgramMinigameWindow> { }
