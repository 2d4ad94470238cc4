/*
 * Stand-in for the native IFC engine library ifcengine.dll, so that the code of Cyritor.Bim.Ifc
 * runs where the engine can't be had. It opens an existing file as an empty model: the model has
 * no entities, no instances and no geometry, and its step header is empty. It exports only the
 * entry points that Cyritor.Bim.Ifc calls; writes and saves are accepted and dropped.
 * Built by Cyritor.Bim.Ifc.csproj (cc -shared -fPIC) as ifcengine.dll.so, the name the runtime
 * probes on Linux for DllImport("ifcengine.dll").
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

static int64_t lastModel = 0;

/* UTF-16 path to UTF-8 for fopen. */
static void toUtf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    while (in && *in && n + 4 < size) {
        uint32_t c = *in++;
        if (c >= 0xD800 && c < 0xDC00 && *in >= 0xDC00 && *in < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*in++ - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = (char)(0xC0 | c >> 6); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { out[n++] = (char)(0xE0 | c >> 12); out[n++] = (char)(0x80 | (c >> 6 & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else { out[n++] = (char)(0xF0 | c >> 18); out[n++] = (char)(0x80 | (c >> 12 & 0x3F)); out[n++] = (char)(0x80 | (c >> 6 & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[n] = 0;
}

/* Model: a readable file opens as an empty model with a new handle, anything else gives 0. */
EXPORT int64_t sdaiOpenModelBNUnicode(int64_t repository, const uint16_t *fileName, const uint16_t *schemaName)
{
    char path[4096];
    FILE *file;
    toUtf8(fileName, path, sizeof path);
    file = fopen(path, "rb");
    if (!file)
        return 0;
    fclose(file);
    return ++lastModel;
}
EXPORT void sdaiSaveModelBNUnicode(int64_t model, const uint16_t *fileName) {}
EXPORT void sdaiCloseModel(int64_t model) {}
EXPORT void cleanMemory(int64_t model, int64_t mode) {}
EXPORT int64_t setStringUnicode(int64_t unicode) { return 0; }
EXPORT void setFilter(int64_t model, int64_t setting, int64_t mask) {}
EXPORT void setFormat(int64_t model, int64_t setting, int64_t mask) {}
EXPORT void SetVertexBufferTransformation(int64_t model, const double *matrix) {}
EXPORT void SetDefaultColor(int64_t model, uint32_t ambient, uint32_t diffuse, uint32_t emissive, uint32_t specular) {}
EXPORT void circleSegments(int64_t circles, int64_t smallCircles) {}

/* Header: no items, so every read fails with a null value. */
EXPORT int64_t GetSPFFHeaderItem(int64_t model, int64_t itemIndex, int64_t itemSubIndex, int64_t valueType, void **value)
{
    *value = 0;
    return 1;
}

/* Entities: the model knows none. */
EXPORT int64_t sdaiGetEntity(int64_t model, const uint16_t *entityName) { return 0; }
EXPORT int64_t engiGetEntityCount(int64_t model) { return 0; }
EXPORT int64_t engiGetEntityElement(int64_t model, int64_t index) { return 0; }
EXPORT int64_t engiGetEntityParent(int64_t entity) { return 0; }
EXPORT int64_t engiGetEntityNoArguments(int64_t entity) { return 0; }
EXPORT void engiGetEntityName(int64_t entity, int64_t valueType, void **entityName) { *entityName = 0; }
EXPORT void engiGetEntityArgumentName(int64_t entity, int64_t index, int64_t valueType, void **argumentName) { *argumentName = 0; }
EXPORT void engiGetEntityArgumentType(int64_t entity, int64_t index, int64_t *argumentType) {}
EXPORT int64_t sdaiGetEntityExtent(int64_t model, int64_t entity) { return 0; }

/* Instances, attributes and aggregates: there are none, every value reads as 0 or null. */
EXPORT int64_t sdaiGetInstanceType(int64_t instance) { return 0; }
EXPORT int64_t internalGetP21Line(int64_t instance) { return 0; }
EXPORT int64_t sdaiCreateInstanceBN(int64_t model, const uint16_t *entityName) { return 0; }
EXPORT int64_t sdaiGetAttrBN(int64_t instance, const uint16_t *attributeName, int64_t valueType, int64_t *value)
{
    *value = 0;
    return 0;
}
EXPORT void sdaiPutAttrBN(int64_t instance, const uint16_t *attributeName, int64_t valueType, const void *value) {}
EXPORT int64_t sdaiCreateAggrBN(int64_t instance, const uint16_t *attributeName) { return 0; }
EXPORT void sdaiAppend(int64_t list, int64_t valueType, const void *value) {}
EXPORT int64_t sdaiGetMemberCount(int64_t aggregate) { return 0; }
EXPORT void engiGetAggrType(int64_t aggregate, int64_t *aggregateType) {}
EXPORT int64_t engiGetAggrElement(int64_t aggregate, int64_t elementIndex, int64_t valueType, int64_t *value)
{
    *value = 0;
    return 0;
}
EXPORT void *sdaiCreateADB(int64_t valueType, const void *value) { return 0; }
EXPORT void sdaiPutADBTypePath(void *adb, int64_t pathCount, const uint16_t *path) {}
EXPORT void sdaiGetADBTypePathx(int64_t adb, int64_t typeNameNumber, void **path) { *path = 0; }

/* Geometry: no instance is built, so there are no properties, vertices, indices or faces. */
EXPORT void owlBuildInstance(int64_t model, int64_t instance, void **owlInstance) { *owlInstance = 0; }
EXPORT int64_t GetInstancePropertyByIterator(int64_t owlInstance, int64_t rdfProperty) { return 0; }
EXPORT int64_t GetPropertyType(int64_t rdfProperty) { return 0; }
EXPORT int64_t GetObjectProperty(int64_t owlInstance, int64_t rdfProperty, void **values, int64_t *card)
{
    *values = 0;
    *card = 0;
    return 0;
}
EXPORT int64_t GetDatatypeProperty(int64_t owlInstance, int64_t rdfProperty, void **values, int64_t *card)
{
    *values = 0;
    *card = 0;
    return 0;
}
EXPORT void GetBoundingBox(void *owlInstance, double *transformationMatrix, double *startVector, double *endVector)
{
    static const double identity[12] = { 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0 };
    if (transformationMatrix)
        memcpy(transformationMatrix, identity, sizeof identity);
    memset(startVector, 0, 3 * sizeof(double));
    memset(endVector, 0, 3 * sizeof(double));
}
EXPORT int64_t CalculateInstance(int64_t owlInstance, int64_t *vertexBufferSize, int64_t *indexBufferSize, int64_t *transformationBufferSize)
{
    *vertexBufferSize = *indexBufferSize = *transformationBufferSize = 0;
    return 0;
}
EXPORT int64_t UpdateInstanceVertexBuffer(int64_t owlInstance, float *vertexBuffer) { return 0; }
EXPORT int64_t UpdateInstanceIndexBuffer(int64_t owlInstance, int32_t *indexBuffer) { return 0; }
EXPORT int64_t getConceptualFaceCnt(int64_t instance) { return 0; }
EXPORT int64_t getConceptualFaceEx(int64_t instance, int64_t index,
    int64_t *startIndexTriangles, int64_t *noIndicesTriangles, int64_t *startIndexLines, int64_t *noIndicesLines,
    int64_t *startIndexPoints, int64_t *noIndicesPoints, int64_t *startIndexFacesPolygons, int64_t *noIndicesFacesPolygons,
    int64_t *startIndexConceptualFacePolygons, int64_t *noIndicesConceptualFacePolygons)
{
    return 0;
}
