namespace RenraLix.Helpers
{
    /// <summary>
    /// Result envelope of an operation: hata tells failure, mesaj carries the message.
    /// </summary>
    public class IslemResult
    {
        public string controller { get; set; }
        public string action { get; set; }
        public bool hata { get; set; }
        public string mesaj { get; set; }

        public static IslemResult Fail(string mesaj)
        {
            return new IslemResult { hata = true, mesaj = mesaj };
        }

        public static IslemResult Success(string mesaj)
        {
            return new IslemResult { hata = false, mesaj = mesaj };
        }
    }

    /// <summary>
    /// Typed form of the envelope, which also carries the operation's data.
    /// </summary>
    public class IslemResult<T> : IslemResult
    {
        public T Data { get; set; }

        public new static IslemResult<T> Fail(string mesaj)
        {
            return new IslemResult<T> { hata = true, mesaj = mesaj };
        }

        public static IslemResult<T> Success(T data, string mesaj = null)
        {
            return new IslemResult<T> { hata = false, mesaj = mesaj, Data = data };
        }
    }
}
