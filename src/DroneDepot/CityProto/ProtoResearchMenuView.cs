/*
 * Research list panel. ShowResearch keeps one pooled field row per entry, spawning rows as needed,
 * and forwards their start and stop events through its own two actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoResearchMenuView : OpenCloseView
    {
        public Action<uint> onStartResearch;
        public Action<uint> onStopResearch;
        public PrefabPool fieldPool;
        public ToggleButton closeButton;

        List<ProtoResearchFieldView> fields = new List<ProtoResearchFieldView>();

        protected override void OnEnable()
        {
            base.OnEnable();

            closeButton.onConfirm = () => Close();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            closeButton.onConfirm = null;
        }

        public void ShowResearch(ResearchData data)
        {
            // Rows are only ever added. If fewer fields arrive than rows exist, the extra rows
            // keep their last data.
            for (int i = 0; i < data.fields.Length; i++)
            {
                if (fields.Count <= i)
                {
                    var view = fieldPool.Spawn<ProtoResearchFieldView>();
                    view.onStart = (id) => onStartResearch?.Invoke(id);
                    view.onStop = (id) => onStopResearch?.Invoke(id);
                    fields.Add(view);
                }
                fields[i].ShowField(data.fields[i]);
            }
        }
    }
}
