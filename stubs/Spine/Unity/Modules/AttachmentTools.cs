// Stand-in for spine-unity's AttachmentTools module: the namespace the scripts import, with a plain attachment copy.
namespace Spine.Unity.Modules.AttachmentTools
{
	public static class AttachmentCloneExtensions
	{
		/// <summary>A new blank attachment of the same kind and name (attachments here carry nothing else but a tint and path).</summary>
		public static Attachment GetClone(this Attachment original)
		{
			if (original == null) return null;
			MeshAttachment mesh = original as MeshAttachment;
			if (mesh != null)
				return new MeshAttachment(mesh.Name) { Path = mesh.Path, R = mesh.R, G = mesh.G, B = mesh.B, A = mesh.A, RendererObject = mesh.RendererObject };
			RegionAttachment region = original as RegionAttachment;
			if (region != null)
				return new RegionAttachment(region.Name) { Path = region.Path, R = region.R, G = region.G, B = region.B, A = region.A, RendererObject = region.RendererObject };
			return new RegionAttachment(original.Name);
		}
	}
}
