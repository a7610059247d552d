/*
 * Builds annotations for a media item with SC.ID as the third constructor argument. Deletes an
 * annotation locally, then adds a DeleteAnnotation task.
 */
using LibData.classes.Providers;
using LibData.Service;
using LibData.Tools;

namespace LibData.zendeNo.DAO
{
    // Members of Annotation that need the older SC and TasksManager, which are not built.
    public partial class Annotation
    {
        public static Annotation CreateAnnotation(Media media)
        {
            var typIdHerkunft = GetKeyValueByMedia(media);

            return new Annotation(typIdHerkunft.Key, typIdHerkunft.Value, SC.ID);
        }

        public static Annotation CreateSideAnnotation(Media media)
        {
            var typeIdHerkunft = GetSideNoteKeyValueByMedia(media);

            return new Annotation(typeIdHerkunft.Key, typeIdHerkunft.Value, SC.ID);
        }

        public void Delete()
        {
            using (var _context = RichDbContextProvider.CreateContext())
            {
                // Remove starts tracking this instance if the context does not already track it,
                // so SaveChanges deletes its row by key.
                _context.Annotations.Remove(this);
                _context.SaveChanges();
            }

            // Runs only after SaveChanges has returned. The task names the annotation as
            // "idrich=VALUE".
            TasksManager.AddTask(TasksManager.TaskType.DeleteAnnotation, Utils.Substring(Notiz, 50, true), new string[] { $"idrich={Idrich}" });
        }
    }
}
