/*
 * Defines three immutable event argument types that carry feedback: free text with optional status
 * codes, a liked answer identified by its id with its question and answer, and a disliked answer
 * that also adds a comment, status codes and labels.
 */
using System;
using System.Collections.Generic;

namespace Forms.Hilfe.Controls
{
    public sealed class FeedbackEventArgs : EventArgs
    {
        /// <summary>
        /// Status codes default to null when omitted, so handlers must check StatusCodes before
        /// iterating over it.
        /// </summary>
        public FeedbackEventArgs(string freiText, List<string> statusCodes = null)
        {
            FreiText = freiText;
            StatusCodes = statusCodes;
        }

        public string FreiText { get; }
        public List<string> StatusCodes { get; }
    }

    public sealed class LikeFeedbackEventArgs : EventArgs
    {
        public LikeFeedbackEventArgs(string answerId, string question, string answer)
        {
            AnswerId = answerId;
            Question = question;
            Answer = answer;
        }

        public string AnswerId { get; }
        public string Question { get; }
        public string Answer { get; }
    }

    public sealed class DislikeFeedbackEventArgs : EventArgs
    {
        /// <summary>
        /// Both lists are stored by reference and default to null; nothing here ties StatusLabels
        /// to StatusCodes in length or order.
        /// </summary>
        public DislikeFeedbackEventArgs(string answerId, string question, string answer, string comment, List<string> statusCodes = null, List<string> statusLabels = null)
        {
            AnswerId = answerId;
            Question = question;
            Answer = answer;
            Comment = comment;
            StatusCodes = statusCodes;
            StatusLabels = statusLabels;
        }

        public string AnswerId { get; }
        public string Question { get; }
        public string Answer { get; }
        public string Comment { get; }
        public List<string> StatusCodes { get; }
        public List<string> StatusLabels { get; }
    }
}
