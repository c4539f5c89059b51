/*
 * Fills cocktails one at a time. Each HoldButton, in list order, gets the preset hold time and
 * reports its progress into the matching fill image. When it completes, it calls InitCocktail
 * again to start the next one. When no buttons remain, the game finishes.
 */
using ELRENOR;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CocktailFillMinigameWindow : MiniGameWindow
{
    [SerializeField] List<HoldButton> cocktails;
    [SerializeField] List<Image> cocktailFillImages;
    Type presetType;

    CocktailFillMinigamePreset selectedGame;

    Image currentCoctailImage;

    public override Type PresetType { get { return typeof(CocktailFillMinigamePreset); } }

    public override void InitMiniGameWindow(MiniGame owner, Customer customer)
    {
        this.selectedGame = this.BaseInit <CocktailFillMinigamePreset, CocktailFillState, CocktailFillMinigameWindow>(owner, customer);
        InitCocktail();
    }

    void InitCocktail()
    {
        if (cocktails.Count < 1)
        {
            // An empty list is also the normal end, reached after the last button completes.
            OnGameFinished();
            return;
        }

        var holdButton = cocktails.FirstOrDefault();
        currentCoctailImage = cocktailFillImages.FirstOrDefault();
        cocktailFillImages.Remove(currentCoctailImage);
        // Both lists lose their first entry, so buttons and images stay paired by position; they
        // must be the same length.
        cocktails.Remove(holdButton);

        if(holdButton)
        {
            holdButton.Init(selectedGame.CocktailPartFillTime, InitCocktail, FillImageUpdate);
        }
        
    }

    void FillImageUpdate(HoldButton pressButton)
    {
        // With a 1.5 s hold time, 0.75 s of pressing gives a fill of 0.5.
        currentCoctailImage.fillAmount = pressButton.GetPressProgress();
    }
}
