/*
 * Checks how `MaterialLoss` parses "name|loss" resource entries into a display name and a loss
 * figure, and how `TELLERAFile` joins file types into a dialog filter string.
 */
using CaldaTia;
using TELLERAFiles;
using Xunit;

namespace Fusion_Path_Estimator.Tests
{
    public class MaterialLossTests
    {
        [Fact]
        public void ParsesNameAndLoss()
        {
            var brick = new MaterialLoss("Brick|6.5");
            Assert.Equal(6.5, brick.Loss);
            // A non-zero loss is shown negated after the name: "Brick|6.5" gives "Brick", three
            // spaces and "-6.5dB", while a zero loss leaves the plain name.
            Assert.Equal("Brick   -6.5dB", brick.Name);

            var none = new MaterialLoss("Open|0");
            Assert.Equal(0, none.Loss);
            Assert.Equal("Open", none.Name);
        }

        [Theory]
        [InlineData("Brick")]
        [InlineData("Brick|-6.5")]
        public void AnInvalidEntryGivesAnEmptyNameAndNoLoss(string text)
        {
            // Both a missing separator and a negative loss give an empty name and zero loss, not
            // an exception.
            var material = new MaterialLoss(text);
            Assert.Equal("", material.Name);
            Assert.Equal(0, material.Loss);
        }

        [Fact]
        public void EveryPathMaterialResourceParsesAndTheFirstByNameIsLossless()
        {
            var materials = new System.Collections.Generic.List<MaterialLoss>();
            // Indices 0 to 18 are tried and missing keys are skipped, so gaps in the numbering are
            // allowed.
            for (var i = 0; i <= 18; i++)
            {
                var text = Fusion_Path_Estimator.Properties.Resources.ResourceManager.GetString("PathMaterial_" + i);
                if (text != null)
                {
                    materials.Add(new MaterialLoss(text));
                }
            }
            Assert.NotEmpty(materials);
            Assert.DoesNotContain(materials, m => m.Name == "");
            // Sorting is done on the displayed name, which includes the loss suffix; whichever
            // entry comes first must have zero loss.
            materials.Sort((x, y) => x.Name.CompareTo(y.Name));
            Assert.Equal(0, materials[0].Loss);
        }
    }

    public class FileTypeTests
    {
        [Fact]
        public void DialogFilterIsBuiltFromTheFileTypes()
        {
            var project = new FileType(FileTypes.ProjectData);
            var config = new FileType(FileTypes.ConfigurationData);
            var file = new TELLERAFile(project);

            // Each type contributes its description, then "(*.EXT)|*.EXT", joined by "|", and the
            // list always ends with the "All files" pair.
            Assert.Equal(project.Description + "(*.FPP)|*.FPP|All files (*.*)|*.*", file.CreateDialogFilter(new[] { project }));
            Assert.Equal(project.Description + "(*.FPP)|*.FPP|" + config.Description + "(*.FPE)|*.FPE|All files (*.*)|*.*",
                file.CreateDialogFilter(new[] { project, config }));
        }
    }
}
