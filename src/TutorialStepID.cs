/// <summary>
/// The steps of the new-player tutorial, in the order they are played; Ended once it is over.
/// </summary>
public enum TutorialStepID
{
    IntroConversation = 0,
    DrawPet,
    PetSummon,
    PetSummon2,
    TeamUp,
    TeamEdit,
    PreStageBattle1,
    ProStageBattle1,
    Stage1Battle1,
    PetLevelUp,
    PetStarUp,
    GodPetSummon,
    GodPetAddTeam,
    ReceiveGodPet,
    CircularBuySkillBook,
    CompanionUnlocked,
    CompanionGiftSent,
    CompanionSkillUp,
    CompanionAnimationUnlocked,
    CompanionAnimationCriteriaView,
    CompanionTrainItemUsed,
    UnlockKizuna,
    ExploreIntro,
    TUTORIAL_COMPLETE,
    Ended,
}
