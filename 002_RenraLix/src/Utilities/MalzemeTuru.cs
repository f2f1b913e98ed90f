namespace RenraLix.Utilities
{
    /// <summary>Item types (Malzeme.Turu), as the item lists name them.</summary>
    public enum MalzemeTuru
    {
        TicariMalzeme = 0,
        Hammadde = 1,
        YariMamul = 2,
        Mamul = 3,
        HizmetKarti = 4,
        MalzemeSinifi = 5,
        MalzemeSinifiHizmet = 6,
        DepozitoluMalzeme = 7,
        HurdaUrun = 8,
        SarfMalzemesi = 9,
        TaslakMalzeme = 10
    }
}
