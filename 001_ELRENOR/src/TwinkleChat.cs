using System;
using System.Collections.Generic;
using ELRENOR;

/// <summary>
/// A Twinkle conversation unlocked as one piece by the story (Id is the chat id a cinematic
/// unlocks): the dialogs HeroCorrespondent had with others. The phone regroups the dialogs into one
/// chat per OtherCorrespondent.
/// </summary>
[Serializable]
public class TwinkleChat
{
    [Serializable]
    public class TwinkleDialog
    {
        [Serializable]
        public class TwinkleMessageInfo
        {
            public TwinkleCorrespondent.TwinkleCorrespondentName Sender;
            public string TextLocKey;
            public string LocalizedText => Localization.Localize(TextLocKey);
        }

        public TwinkleCorrespondent OtherCorrespondent;
        public List<TwinkleMessageInfo> Messages;
    }

    public string Id;
    public TwinkleCorrespondent HeroCorrespondent;
    public TwinkleCorrespondent OtherCorrespondent;
    public List<TwinkleDialog> Dialogs;
}
