/* Stands in for the host's native library accore.dll: acdbEntGet answers the entity's name itself, whose value list Interop.AttachUnmanagedObject reads from the drawing. */
typedef struct
{
    long long name1;
    long long name2;
} AdsName;

void *acdbEntGet(const AdsName *name)
{
    return (void *)name->name1;
}
