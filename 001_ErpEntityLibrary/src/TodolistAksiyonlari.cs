namespace ErpEntityLibrary
{
    public partial class TodolistAksiyonlari { }
}
