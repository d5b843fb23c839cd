/*
 * Covers HashVector's grid equality and hashing, BaseSettings JSON round trips with name and
 * dotted-key access, FromJson edge cases, and type-checked setters. Defaults gives each settings
 * test a reset engine with two known resolutions and a freshly reset BaseSettings.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Galnefen.Tests
{
    public class StateTests
    {
        [Theory]
        [InlineData(1.04f, 0f, 0.96f, 0f, 0.01f, true)]
        [InlineData(1.04f, 0f, 1.06f, 0f, 0.01f, false)]
        [InlineData(-0.04f, 0.2f, 0.04f, 0.2f, 0.01f, true)]
        [InlineData(1.0001f, 2f, 1.0004f, 2f, 1f, true)]
        [InlineData(1.0004f, 2f, 1.0006f, 2f, 1f, false)]
        [InlineData(0f, 0f, 1f, 33f, 0.001f, false)]
        public void HashVectorsAreEqualWithinOneGridCell(float ax, float ay, float bx, float by, float scale, bool equal)
        {
            var a = new HashVector(new Vector2(ax, ay), scale);
            var b = new HashVector(new Vector2(bx, by), scale);
            Assert.Equal(equal, a == b);
            Assert.Equal(!equal, a != b);
            Assert.Equal(equal, a.Equals(b));
            Assert.Equal(equal, a.Equals(new Vector2(bx, by)));
            // The set count checks that GetHashCode agrees with Equals, so equal vectors collapse
            // into one entry.
            Assert.Equal(equal ? 1 : 2, new HashSet<HashVector> { a, b }.Count);
        }

        static BaseSettings Defaults()
        {
            Engine.Reset();
            // With these two resolutions the defaults settle on 1600x900, as the round-trip
            // assertion confirms.
            Screen.resolutions = new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1600, height = 900 } };
            var state = new BaseSettings();
            state.ResetToDefaults();
            return state;
        }

        [Fact]
        public void SettingsRoundTripThroughJsonAndReadByNameAndDottedKey()
        {
            BaseSettings state = Defaults();
            state.graphics.SetFloat("uiScale", 1.5f);
            state.audio.SetFloat("musicLevel", 0.25f);
            state.graphics.SetInt("displayMode", (int)DisplayMode.Windowed);
            // isDirty is set only to show that it is neither written to JSON nor restored.
            state.isDirty = true;

            string json = state.ToJson();
            Assert.DoesNotContain("isDirty", json);
            var copy = (BaseSettings)SerializableState.FromJson(json, typeof(BaseSettings));
            Assert.Equal((1600, 900, DisplayMode.Windowed), (copy.graphics.resolutionX, copy.graphics.resolutionY, copy.graphics.displayMode));
            // A dotted key names the sub-state and then its field, and GetState returns that very
            // sub-state object.
            Assert.Equal(1.5f, copy.GetFloat("graphics.uiScale"));
            Assert.Equal(0.25f, copy.GetFloat("audio.musicLevel"));
            Assert.Equal((int)DisplayMode.Windowed, copy.GetInt("graphics.displayMode"));
            Assert.Same(copy.audio, copy.GetState("audio"));
            Assert.False(copy.isDirty);
        }

        [Theory]
        [InlineData(null, true, false)]
        [InlineData("", true, false)]
        [InlineData("{\"graphics\": [", false, true)]
        public void FromJsonGivesADefaultForMissingTextAndLogsNullForBadText(string json, bool made, bool logged)
        {
            // Null and empty text produce a fresh default without logging. Malformed text returns
            // null and logs one error with the fixed prefix.
            Engine.Reset();
            List<string> errors = Session.Logs(LogType.Error);
            BaseSettings state = SerializableState.FromJson<BaseSettings>(json);
            Assert.Equal(made, state != null);
            Assert.Equal(logged, errors.Count == 1 && errors[0].StartsWith("Tried to deserialize SerializableState"));
        }

        [Fact]
        public void SettingAValueOfTheWrongTypeLogsAndKeepsTheOldValue()
        {
            BaseSettings state = Defaults();
            List<string> errors = Session.Logs(LogType.Error);
            // sfxLevel holds a float, so a string is refused with one error and the value stays at
            // 1.
            state.audio.SetString("sfxLevel", "loud");
            Assert.Equal(1f, state.audio.sfxLevel);
            Assert.Single(errors);
        }
    }
}
