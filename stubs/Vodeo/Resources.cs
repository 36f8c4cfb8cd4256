// Stand-in for the maker's Vodeo game-design resources (Resource, ResourceChangeRecord, ResourceView, VoDeck):
// an int amount kept within 0..max (unless allowed past them) that reports each change, a UI text that shows
// one and follows its changes, and a deck of cards to shuffle and draw from.
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Vodeo.GameDesign.Resources
{
    public class ResourceChangeRecord
    {
        public int startAmount;
        public int resultAmount;
    }

    public class Resource
    {
        public int amount { get; private set; }
        public int max { get; set; }   // -1: no maximum
        public bool canGoNegative { get; set; }
        bool canExceedMax;

        public Action<ResourceChangeRecord> onChangeAmount;

        public Resource(int amount, int aMax = -1, bool aCanGoNegative = false, bool aCanExceedMax = false)
        {
            max = aMax;
            canGoNegative = aCanGoNegative;
            canExceedMax = aCanExceedMax;
            this.amount = Clamp(amount);
        }

        public void SetAmount(int value) => Change(value);

        public void Gain(int value) => Change(amount + value);

        public void Lose(int value) => Change(amount - value);

        int Clamp(int value)
        {
            if (!canGoNegative && value < 0)
            {
                value = 0;
            }
            if (!canExceedMax && max >= 0 && value > max)
            {
                value = max;
            }
            return value;
        }

        void Change(int value)
        {
            int start = amount;
            amount = Clamp(value);
            onChangeAmount?.Invoke(new ResourceChangeRecord { startAmount = start, resultAmount = amount });
        }

        public static implicit operator int(Resource r) => r.amount;

        public override string ToString() => amount.ToString(CultureInfo.InvariantCulture);
    }

    // Shows a Resource's amount (with thousands separators, through format) in its text.
    public class ResourceView : MonoBehaviour
    {
        public TMP_Text text;
        public string format = "{0}";

        Resource resource;

        public void SetResource(Resource r)
        {
            if (resource != null)
            {
                resource.onChangeAmount -= OnChangeAmount;
            }
            resource = r;
            if (resource != null)
            {
                resource.onChangeAmount += OnChangeAmount;
            }
            Refresh();
        }

        void OnChangeAmount(ResourceChangeRecord record)
        {
            Refresh();
        }

        void Refresh()
        {
            if (text == null)
            {
                text = GetComponentInChildren<TMP_Text>(true);
            }
            text.text = resource == null ? "" : string.Format(format, VoHelp.AddCommas(resource.amount));
        }

        void OnDestroy()
        {
            if (resource != null)
            {
                resource.onChangeAmount -= OnChangeAmount;
            }
        }
    }

    // A deck of cards drawn from the top; drawn cards go to the bottom unless removeDraws is set.
    public class VoDeck<T>
    {
        readonly List<T> cards;

        public bool removeDraws;

        public VoDeck(int capacity)
        {
            cards = new List<T>(capacity);
        }

        public void Add(T card, int count)
        {
            for (int i = 0; i < count; i++)
            {
                cards.Add(card);
            }
        }

        public void Shuffle()
        {
            VoHelp.ShuffleInPlace(cards);
        }

        // The top card; an empty deck can't be drawn from.
        public T Draw()
        {
            if (cards.Count == 0)
            {
                throw new InvalidOperationException("The deck is empty.");
            }
            T card = cards[0];
            cards.RemoveAt(0);
            if (!removeDraws)
            {
                cards.Add(card);
            }
            return card;
        }

        // Removes one copy; false when there is none.
        public bool Remove(T card) => cards.Remove(card);
    }
}
