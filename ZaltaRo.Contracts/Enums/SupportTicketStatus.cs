namespace ZaltaRo.Contracts.Enums
{
    /// <summary>Цикл жизни обращения в поддержку.</summary>
    public enum SupportTicketStatus
    {
        /// <summary>Открыто: пользователь ждёт ответа поддержки.</summary>
        Open = 0,

        /// <summary>Отвечено: поддержка ответила, ждём пользователя.</summary>
        Answered = 1,

        /// <summary>Закрыто.</summary>
        Closed = 2
    }
}
