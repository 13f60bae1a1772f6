/*
 * Checks the shader effects: the D key and an effect button run timed transitions, the selected
 * preset records the levels they reach, and a model root writes those levels into its renderers'
 * material floats. A second test shows that setting a level an effect already has leaves the
 * effect's key toggle working.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ShaderFxTests : Scene
    {
        [Fact]
        public void DKeyAndFxButtonRunTimedTransitionsThatTheSelectedPresetRecordsAndTheModelTakes()
        {
            Startup.CreateRootObjects();
            WaitForCatalogue();
            // As the scene holds them: the skin, the model root that applies the levels to its renderers, a morph button.
            var model = new GameObject("Model");
            var part = new GameObject("Part").AddComponent<MeshRenderer>();
            part.transform.SetParent(model.transform);
            model.AddComponent<ApplyShaderGraphParams>();
            var button = new GameObject("MorphButton", typeof(RectTransform));
            button.SetActive(false);
            // The object is inactive while FxId is set, so the value is already in place when the
            // component's enable step runs on reactivation.
            button.AddComponent<ButtonShaderGraphFx>().FxId = ShaderGraphFx.MaterialMorphing_ID;
            button.SetActive(true);
            // A separator gets no button and stays quiet each frame.
            new GameObject("separator", typeof(RectTransform), typeof(ButtonShaderGraphFx));
            Assert.Equal(0, Thrown(() => Frames(1)));

            ConsoleInput.Handle("D");
            // After 0.2 s the dissolve is partway, between 0.1 and 0.9; six more 0.1 s frames, 0.8
            // s in all, bring the material float to 1.
            Frames(2, 0.1f);
            var fx = ShaderGraphFx.Instance;
            Assert.InRange(fx.DissolveLevel, 0.1f, 0.9f);
            Frames(6, 0.1f);
            Assert.Equal(1f, part.material.GetFloat("_Dissolve"));
            ConsoleInput.Handle("click MorphButton/btn");
            // The morph button's transition reaches 1 within eight 0.1 s frames, and the preset
            // then holds 1 for both effects.
            Frames(8, 0.1f);
            Assert.Equal(1f, part.material.GetFloat("_MaterialMorph"));
            var preset = PresetManager.Instance.SelectedPreset;
            Assert.Equal((1, 1), (preset.MaterialDissolving, preset.MaterialMorphing));
        }

        [Theory]
        [InlineData("MaterialDissolving", "D")]
        [InlineData("MaterialMorphing", "M")]
        public void SettingTheLevelAnEffectAlreadyHasLeavesItFreeToToggle(string fx, string key)
        {
            Startup.CreateRootObjects();
            WaitForCatalogue();
            // The first SetFx brings the effect to 1 and eight frames let its transition end;
            // setting 1 again must leave it free, so the key then toggles it back to 0.
            ConsoleInput.Handle($"SetFx {fx} 1");
            Frames(8, 0.1f);
            ConsoleInput.Handle($"SetFx {fx} 1");
            ConsoleInput.Handle(key);
            Frames(8, 0.1f);
            Assert.Equal(0, ShaderGraphFx.Instance.GetMaterialValue(fx));
        }
    }
}
